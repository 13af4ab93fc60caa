/*
 * Lists the users under a directory group in three forms: a name-sorted ArrayList of UserInfos, a
 * typed grid dataset, and an untyped DataSet filled by a direct SQL query. GetUsersList resolves
 * the group's alias reference, fetches both direct users and alias users, and turns each row into
 * a UserInfos through FillArrayList. GetUsersListDataSet builds on that list and loads each user's
 * details from the system directory server. GetUsersListDataSet2 queries the directory database
 * itself and uses the client only to decide whether to write rows and to find a company name. Both
 * dataset methods put a single company name in every row.
 */
using System;
using System.Data;
using System.Collections;
using Torrira.Service;
using DirectoryServer;

namespace Torrira.Data.Security
{

    //=============================================================================
    [Serializable]
    public class UsersList : BaseBusinessClass
    {
        #region UserInfos class
        /// <summary>
        /// This class helps each returned UsersListclass item 
        /// </summary>
        public class UserInfos
        {
            private uint _ID = 0;
            private string _name = String.Empty;
            private string _fullPath = String.Empty;
            /// <summary>
            /// Holds the Name of the row's parent directory item, set by FillArrayList; it stays
            /// empty when the row has a ParentID of 0.
            /// </summary>
            private string _usersList = String.Empty;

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

            public string UsersList
            {
                get
                {
                    return _usersList;
                }
                set
                {
                    _usersList = value;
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
            /// Uses the same ordering as UsersGroupList: string.CompareTo on Name, throwing if the
            /// argument is not a UserInfos.
            /// </summary>
            public int CompareTo(object _obj)
            {
                string _x = this.Name;
                string _y = ((UserInfos)_obj).Name;
                return _x.CompareTo(_y);
            }

            #endregion
        }
        #endregion
        #region UserComparer class
        private class UserComparer : IComparer
        {
            public int Compare(object _x, object _y)
            {
                return ((UserInfos)_x).CompareTo(_y);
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
        /// 
        public static ArrayList GetUsersList(DirectoryServerClient _directoryServerClient)
        {
            // Delegates with a group id of 0.
            return GetUsersList(_directoryServerClient, 0u);
        }

        /// <summary>
        /// Appends to _result rather than replacing it, so it can be called once for each source
        /// list; each row also builds a DirectoryItem to get its full path.
        /// </summary>
        protected static void FillArrayList(DirectoryServerClient _directoryServerClient, Common.Collections.IVoxDataList _dirsrvItems, ArrayList _result)
        {
            UsersList.UserInfos _info;
            uint _id;
            for (int _i = 0; _i < _dirsrvItems.RowCount(); _i++)
            {
                _id = _dirsrvItems.GetRowUIntValue(_i, "ID");
                _info = new UserInfos();
                _info.Name = _dirsrvItems.GetRowStringValue(_i, "Name");
                _info.ID = _id;
                DirectoryItem _dirItem = new DirectoryItem(_directoryServerClient, _id);
                _info.FullPath = _dirItem.GetFullPath();

                uint _parentID = _dirsrvItems.GetRowUIntValue(_i, "ParentID");//company_ID
                // A ParentID of 0 leaves UsersList empty; any other value makes the parent item's
                // Name be copied in.
                if (_parentID != 0)
                {
                    _dirItem = new DirectoryItem(_directoryServerClient, _parentID);
                    if (_dirItem != null)
                        _info.UsersList = _dirItem.Name;
                }
                _result.Add(_info);
            }
        }
        public static ArrayList GetUsersList(DirectoryServerClient _directoryServerClient, uint _underGroupID)
        {
            ArrayList _result = new ArrayList();
            Common.Collections.IVoxDataList _dirsrvUsers = null, _dirsrvUsersAlias = null;

            if (_directoryServerClient == null)
                return null;

            // The group id is translated through GetAliasReferenceId before any query; this call
            // is outside the try, so an exception from it reaches the caller.
            uint realId = _directoryServerClient.GetAliasReferenceId(_underGroupID);

            //get users
            try
            {
                // If either call throws, _dirsrvUsers is set to null, so even users already
                // fetched are dropped and an empty list is returned.
                _dirsrvUsers = _directoryServerClient.GetUsers(realId);
                _dirsrvUsersAlias = _directoryServerClient.GetUsersAlias(realId);
            }
            catch
            {
                _dirsrvUsers = null;
            }

            if (_dirsrvUsers != null)
            {
                // Direct users and alias users are appended to one list without merging and then
                // sorted together by name, so an entry returned by both calls appears twice.
                FillArrayList(_directoryServerClient, _dirsrvUsers, _result);
                FillArrayList(_directoryServerClient, _dirsrvUsersAlias, _result);
                UserComparer _sorter = new UserComparer();
                _result.Sort(0, _result.Count, _sorter);
            }
            return _result;
        }
        //--PUBLIC
        /// <summary>
        /// The dataset is suitable for being binded to the UsersListControl.
        /// </summary>
        /// <returns>A dataset containg a Users_ table with the schema (Status int, Login string, Context string, FirstName string, LastName string, Title string)</returns>
        public static Business.Security.DataSets.UsersListForGrid GetUsersListDataSet(DirectoryServerClient _directoryServerClient, uint _underGroupID)
        {
            Business.Security.DataSets.UsersListForGrid _userListForGrid = new Business.Security.DataSets.UsersListForGrid();

            try
            {
                // Reuses the ArrayList path, so the rows come out in name order.
                ArrayList _users = GetUsersList(_directoryServerClient, _underGroupID);

                // User details are loaded through the system directory server obtained here; the
                // client passed in serves only to build the list.
                DirectoryServerClient _dsc = Service.DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue);

                string _company_Name = string.Empty;

                for (int i = 0; i < _users.Count; i++)
                {
                    UsersList.UserInfos _userInfos = (UsersList.UserInfos)_users[i];

                    VxUser _user = new VxUser(); _user.Load(_dsc, _userInfos.ID);

                    // The company name is looked up only until one is found; once a user's parent
                    // company yields a name, every later row reuses it, and rows before that get
                    // an empty string.
                    if (_company_Name.Length == 0)
                    {
                        Common.Collections.VoxDataList _company_parent = _dsc.GetParentCompany(_userInfos.ID);
                        _company_Name = string.Empty;
                        if (_company_parent != null && _company_parent.RowCount() > 0)
                        {
                            _company_Name = _company_parent.GetRowStringValue(0, "Name");
                        }
                    }
                    _userListForGrid.UsersList.AddUsersListRow(_user.ID, (int)_user.Status, _user.Name,_company_Name, _user.FirstName, _user.LastName, _user.Title);
                }
            }
            catch (Exception _ex)
            {
                throw _ex;
            }

            return _userListForGrid;
        }

        public static DataSet GetUsersListDataSet2(DirectoryServerClient _directoryServerClient, uint _underGroupID)
        {
            DataSet _userListForGrid = null;
            string _company_Name = string.Empty;
            DataSet _dirSrvObjectDataSet = null;
            string _sql = null; DataTable _dt = null;
            try
            {
                _userListForGrid = new DataSet();
                _dt = new DataTable();

                // The schema is built by hand as Id, Status, Login, Context, FirstName, LastName,
                // Title and Modification; Id is the primary key, so adding a second row with an Id
                // already present makes Rows.Add throw.
                DataColumn _dt_column = new DataColumn("Id", typeof(System.UInt32), null, MappingType.Element);
                _dt.Columns.Add(_dt_column);
                _dt.PrimaryKey = new DataColumn[] { (_dt_column) };

                _dt_column = new DataColumn("Status", typeof(System.String), null, MappingType.Element);
                _dt.Columns.Add(_dt_column);

                _dt_column = new DataColumn("Login", typeof(System.String), null, MappingType.Element);
                _dt.Columns.Add(_dt_column);

                _dt_column = new DataColumn("Context", typeof(System.String), null, MappingType.Element);
                _dt.Columns.Add(_dt_column);

                _dt_column = new DataColumn("FirstName", typeof(System.String), null, MappingType.Element);
                _dt.Columns.Add(_dt_column);

                _dt_column = new DataColumn("LastName", typeof(System.String), null, MappingType.Element);
                _dt.Columns.Add(_dt_column);

                _dt_column = new DataColumn("Title", typeof(System.String), null, MappingType.Element);
                _dt.Columns.Add(_dt_column);

                _dt_column = new DataColumn("Modification", typeof(DateTime), null, MappingType.Element);
                _dt.Columns.Add(_dt_column);
                _userListForGrid.Tables.Add(_dt);

                // A null client or a group id of 0 returns the dataset with its empty table rather
                // than null.
                if (_directoryServerClient == null || _underGroupID == 0)
                    return _userListForGrid;

                // A database client is opened on the directory server's SQL connection string so
                // that the member query can run directly against its tables.
                Common.DataAccessLayer.VxDbClient _dbClient = new Torrira.Common.DataAccessLayer.VxDbClient(Torrira.Common.DataAccessLayer.VxDbType.MSSQL, _directoryServerClient.SqlConnectionString);
                #region users under both dir & alias (it may be both)
                // The first half of the UNION takes tblObjects rows with Type 4 whose ParentId is
                // the group. The second half takes alias objects under the group and follows
                // tblAlias to the object each one points to. Both halves join tblAgents for the
                // names and title, and the result is ordered by name.
                _sql = String.Format(@"SELECT ou.[k_Id],ou.[State],ou.[Name],ag.[FirstName],ag.[LastName],ag.[TimeZone],ag.[Title],ou.Modification FROM [tblObjects] AS ou INNER JOIN [tblAgents] AS ag ON ag.[k_Id]=ou.[k_Id] WHERE ou.[Type] =4 AND ou.[ParentId]={0} UNION SELECT al.[k_Id],oa.[State],ou.[Name],ag.[FirstName],ag.[LastName],ag.[TimeZone],ag.[Title],ou.Modification FROM [tblObjects] AS oa INNER JOIN [tblAlias] AS al ON al.[k_Id]=oa.[k_Id] INNER JOIN [tblObjects] AS ou ON ou.[k_Id]=al.[Alias_Id] INNER JOIN [tblAgents] AS ag ON ag.[k_Id]=ou.[k_Id] WHERE oa.[ParentId]={0} ORDER BY ou.[Name]", _underGroupID);
                _dirSrvObjectDataSet = _dbClient.ExecuteQuery(_sql);
                #endregion users under both dir & alias (it may be both)

                Common.Collections.IVoxDataList _dirsrvUsers = null;

                try
                {
                    // Alias users are tried first, and direct users only when that returns no
                    // rows; this list decides whether any output rows are written, while the rows
                    // themselves come from the SQL result.
                    _dirsrvUsers = _directoryServerClient.GetUsersAlias(_underGroupID);
                    if (_dirsrvUsers.RowCount() == 0)
                    {
                        _dirsrvUsers = _directoryServerClient.GetUsers(_underGroupID);
                    }
                }
                catch
                {
                    _dirsrvUsers = null;
                }

                if (_dirsrvUsers != null)
                {
                    #region local members filter
                    DataTable userTable = _dirsrvUsers.GetDataTable();
                    userTable.PrimaryKey = new DataColumn[] { userTable.Columns["ID"] };


                    foreach (DataRow _row in _dirSrvObjectDataSet.Tables[0].Rows)
                    {
                        if (_company_Name.Length == 0)
                        {
                            // The lookup stops once a name is found, and this loop runs before any
                            // row is written, so the first member with a parent company sets
                            // Context for every output row.
                            uint _member_id = Convert.ToUInt32(_row["k_Id"]);
                            Common.Collections.VoxDataList _company_parent = _directoryServerClient.GetParentCompany(_member_id);
                            if (_company_parent != null && _company_parent.RowCount() > 0)
                            {
                                _company_Name = _company_parent.GetRowStringValue(0, "Name");
                            }
                        }
                    }
                    #endregion local member filter

                    #region Prepare output dataset using LOCAL members according to the filter
                    foreach (DataRow _row in _dirSrvObjectDataSet.Tables[0].Rows)
                    {
                        DataRow _new_Row = _dt.NewRow();
                        // Values follow the column order defined above, with the object's State
                        // written as Status text and the company name as Context.
                        _new_Row.ItemArray = new object[] { Convert.ToUInt32(_row["k_Id"]),
                                                _row["State"].ToString(), _row["Name"].ToString(), _company_Name, _row["FirstName"].ToString(),
                                                _row["LastName"].ToString(), _row["Title"].ToString(),  _row["Modification"].ToString()};
                        _dt.Rows.Add(_new_Row);
                    }
                    #endregion
                }
            }
            catch (Exception _ex)
            {
                // The exception message is logged and the exception is then thrown on to the
                // caller.
                Common.Logging.VxLogger.Instance.LogError(string.Format("UsersList.GetUsersListDataSet2() - Exception: " + _ex.Message));
                throw _ex;
            }

            return _userListForGrid;
        }
		#endregion  
	}
}
