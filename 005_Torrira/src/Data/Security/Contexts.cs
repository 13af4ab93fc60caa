/*
 * Reads the contexts known to a directory server through DirSrvSecurity.GetContexts. Each returned
 * row becomes a ContextInfos holding its Name and ID, and the results come back in an ArrayList
 * sorted by name through ContextComparer. The parameterless GetContexts gets its server from
 * GetWorkingDirectoryServer, while the overload takes a client from the caller and otherwise
 * repeats the same steps. Both return null when no server client is available but an empty list
 * when the fetch throws or yields no data, so callers must handle both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DirectoryServer;
using Torrira.Common.Collections;
using Torrira.Common.DirSrvSecurity;
using System.Linq;
using Newtonsoft.Json;


namespace Torrira.Data.Security
{
	[Serializable]
	public class Contexts : BaseBusinessClass
	{
		public Contexts() : base()
		{
		}


		public static ArrayList GetContexts()
		{
			ArrayList List = new ArrayList();
            
			IVoxDataList DataList = null;
            DirectoryServerClient m_DirSrv = GetWorkingDirectoryServer();
			// Returning null here, rather than an empty list, signals that no directory server was
			// available.
			if ( m_DirSrv == null ) return null;
            DirSrvSecurity DirSrvSec = new DirSrvSecurity(m_DirSrv);
            if (DirSrvSec == null) return null;

			// Any exception from the fetch is swallowed, so DataList stays null and the method
			// returns the empty list created above.
			try { DataList = DirSrvSec.GetContexts(); }
			catch { DataList = null; }

			if (DataList != null )
			{
				for ( int i = 0;  i < DataList.RowCount() ; i++ )
				{
					ContextInfos CI=new ContextInfos();
					CI.Name = DataList.GetRowStringValue(i,"Name");
					CI.Id = DataList.GetRowUIntValue(i,"ID");
					List.Add(CI);
				}
                List.Sort(0, List.Count, new ContextComparer());
			}
			return List;
		}


		#region ContextInfo

        public class ContextInfos
        {
            private uint _id;
            private string _name = string.Empty;

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public uint Id
            {
                get { return _id; }
                set { _id = value; }
            }



            /// <summary>
            /// Compares by name, case-sensitive and culture-sensitive, and string.Compare orders a
            /// null name before any non-null one. Throws InvalidCastException if the argument is
            /// not a ContextInfos.
            /// </summary>
            public int CompareTo(object _obj)
            {
                string str1 = this.Name;
                string str2 = ((ContextInfos)_obj).Name;
                return string.Compare(str1, str2, false);
            }

        }

		#endregion ContextInfo


        #region ContextComparer

        /// <summary>
        /// Casts both arguments, so the sort only works on lists holding nothing but ContextInfos,
        /// which is all that either GetContexts adds.
        /// </summary>
        class ContextComparer : IComparer
        {
            public int Compare(object _x, object _y)
            {
                ContextInfos x = (ContextInfos)_x;
                return x.CompareTo(_y);
            }


        }

        #endregion

		#region Get Contexts
        public static ArrayList GetContexts(DirectoryServerClient _dirSrv)
        {
            ArrayList list = new ArrayList();

            IVoxDataList dataList = null;

            if (_dirSrv == null) return null;
            DirSrvSecurity dirSrvSec = new DirSrvSecurity(_dirSrv);
            if (dirSrvSec == null) return null;

            try { dataList = dirSrvSec.GetContexts(); }
            catch { dataList = null; }

            if (dataList != null)
            {
                for (int i = 0; i < dataList.RowCount(); i++)
                {
                    ContextInfos ci = new ContextInfos();
                    ci.Name = dataList.GetRowStringValue(i, "Name");
                    ci.Id = dataList.GetRowUIntValue(i, "ID");
                    list.Add(ci);
                }
                list.Sort(0, list.Count, new ContextComparer());
            }
            return list;
        }
		#endregion
	}
}
