/*
 * Builds a name-sorted list of the user groups found under one directory group. It asks the
 * directory server client for the group rows and then resolves each group's full path.
 * UsersGroupInfos carries one group's id, name and path, and the private comparer orders these
 * items by name through UsersGroupInfos.CompareTo.
 */
using System;
using System.Collections;
using Torrira.Service;
using DirectoryServer;

namespace Torrira.Data.Security
{
    //=============================================================================
    [Serializable]
    public class UsersGroupList : BaseBusinessClass
    {
        #region UsersGroupInfos class
        /// <summary>
        /// This class helps each returned UsersGroupList item 
        /// </summary>
        public class UsersGroupInfos
        {
            private uint _ID = 0;
            private string _name = String.Empty;
            private string _fullPath = String.Empty;

            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                }
            }

            public string FullPath
            {
                get
                {
                    return _fullPath;
                }
                set
                {
                    _fullPath = value;
                }
            }

            public uint ID
            {
                get
                {
                    return _ID;
                }
                set
                {
                    _ID = value;
                }
            }
            #region IComparable Members

            /// <summary>
            /// Orders by Name using string.CompareTo, which is culture-sensitive; the argument must
            /// be a UsersGroupInfos or the cast throws.
            /// </summary>
            public int CompareTo(object _obj)
            {
                string _x = this.Name;
                string _y = ((UsersGroupInfos)_obj).Name;
                return _x.CompareTo(_y);
            }

            #endregion
        }
        #endregion
        #region UserGroupComparer class
        private class UsersGroupComparer : IComparer
        {
            public int Compare(object _x, object _y)
            {
                // Delegates to the first item's CompareTo, passing the second object unchanged.
                return ((UsersGroupInfos)_x).CompareTo(_y);
            }
        }
        #endregion
        #region Methods
        //=============================================================================
        //--PUBLIC
        /// <summary>
        /// Combination of GET All Users groups, All user companies, and All User organization
        /// </summary> 
        /// <returns>ArrayList of all users list objects</returns>
        public static ArrayList GetUsersGroupList(DirectoryServerClient _directoryServerClient, uint _underGroupID)
        {
            ArrayList _result = new ArrayList();
            Common.Collections.IVoxDataList _dirsrvUsersCompanies = null;

            // A null client returns null, whereas a failed group query below returns an empty
            // list.
            if (_directoryServerClient == null)
                return null;

            //get user groups
            try
            {
                _dirsrvUsersCompanies = _directoryServerClient.GetUserGroups(_underGroupID);
            }
            catch
            {
                // Any exception from GetUserGroups ends up here and leaves the list null, so the
                // loop is skipped.
                _dirsrvUsersCompanies = null;
            }

            if (_dirsrvUsersCompanies != null)
            {
                for (int _i = 0; _i < _dirsrvUsersCompanies.RowCount(); _i++)
                {
                    uint _id = _dirsrvUsersCompanies.GetRowUIntValue(_i, "ID");

                    UsersGroupInfos _info = new UsersGroupInfos();
                    _info.Name = _dirsrvUsersCompanies.GetRowStringValue(_i, "Name");
                    _info.ID = _id;
                    // A DirectoryItem is created for each row to get that group's full path.
                    DirectoryItem _dirItem = new DirectoryItem(_directoryServerClient, _info.ID);
                    _info.FullPath = _dirItem.GetFullPath();
                    _result.Add(_info);
                }

                UsersGroupComparer _sorter = new UsersGroupComparer();
                // Sorts the whole range by name, so groups named "Beta" and "Alpha" come back as
                // Alpha, Beta.
                _result.Sort(0, _result.Count, _sorter);
            }

            return _result;
        }
        #endregion
    }
}
