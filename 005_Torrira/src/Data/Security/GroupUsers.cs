/*
 * Lists the users under a directory group. GetUsers supplies the rows, and each row becomes a
 * GroupUsersInfos with Name and ID. A DirectoryItem built for that ID supplies its FullPath, and
 * the list is then sorted by name through GroupUsersComparer. A null client returns null and an
 * exception from GetUsers yields an empty list, but exceptions raised while building a row's path
 * are not caught here.
 */
using DirectoryServer;
using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Data.Security
{
	[Serializable]
	public class GroupUsers : BaseBusinessClass
	{
		public GroupUsers()
			: base()
		{
		}


		public static ArrayList GetGroupUsersList(DirectoryServerClient _directoryServerClient, uint _underGroupID)
		{
			ArrayList list = new ArrayList();

			IVoxDataList dataList = null;

			if (_directoryServerClient == null) return null;
			
			try { dataList = _directoryServerClient.GetUsers(_underGroupID); }
			catch { dataList = null; }

			if (dataList != null)
			{
				for (int i = 0; i < dataList.RowCount(); i++)
				{
					GroupUsersInfos gui = new GroupUsersInfos();
					gui.Name = dataList.GetRowStringValue(i, "Name");
					gui.ID = dataList.GetRowUIntValue(i, "ID");
					// A DirectoryItem is created per row, so the path lookup runs once for each
					// user returned.
					DirectoryItem DI = new DirectoryItem(_directoryServerClient, gui.ID);
					gui.FullPath = DI.GetFullPathName();
					list.Add(gui);
				}
				list.Sort(0, list.Count, new GroupUsersComparer());
			}
			return list;
		}


		#region GroupsInfo
        public class GroupUsersInfos
        {
            private string _name = string.Empty;
            private string _fullPath = string.Empty;
            private uint _ID;

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public string FullPath
            {
                get { return _fullPath; }
                set { _fullPath = value; }
            }

            public uint ID
            {
                get { return _ID; }
                set { _ID = value; }
            }

            public int CompareTo(object _obj)
            {
                string str1 = this.Name;
                string str2 = ((GroupUsersInfos)_obj).Name;
                // string.CompareTo is called on this.Name, so a null Name throws
                // NullReferenceException during the sort, while a null name on the other side
                // sorts first.
                return str1.CompareTo(str2);
            }
        }

		#endregion GroupsInfo
        #region GroupsComparer

        class GroupUsersComparer : IComparer
        {

            public int Compare(object _x, object _y)
            {
                GroupUsersInfos x = (GroupUsersInfos)_x;
                return x.CompareTo(_y);
            }
        }

        #endregion
    }
}
