namespace Torrira.Common.Data
{
    using System;
    using System.Data;
    using Torrira.Common.DataLayer;

    /// <summary>
    /// Represents an instance of a report of the specified type which is processed for the
    /// project within this group. A group could contain a Questions Analysis Breakdown report
    /// a Frequencies Tables report and/or other reports defined by the creators of the application
    /// on top of it.
    /// </summary>
    [Serializable]
    public class ReportInfo : DataObject
    {
        /// <summary>
        /// Report definition row; its key is (GroupID, ReportID). Times are kept in user time after
        /// loading and are converted to UTC on save.
        /// </summary>
        private int _reportID;
        private int _groupID;
        private String _title;
        private int _projectID;
        private DateTime _reportDateTime;
        private String _dataXML;
        private String _executeNavigatorURL;
        private String _editNavigatorURL;
        private int _reportType;
        private string _reportTypeDescription;
        private string _projectName;

        /// <summary>
		/// This constructor should be used to create a new instance of the ReportInfo type
		/// that is intended to be added to the data collection at a later time.
		/// </summary>
		public ReportInfo()
        {
        }

        public int ReportID
        {
            set { MarkUpdated(); _reportID = value; }
            get { return _reportID; }
        }

        public int GroupID
        {
            set { MarkUpdated(); _groupID = value; }
            get { return _groupID; }
        }

        public int ProjectID
        {
            set { MarkUpdated(); _projectID = value; }
            get { return _projectID; }
        }

        public String Title
        {
            set { MarkUpdated(); _title = value; }
            get { return _title; }
        }

        public String ReportTypeDescription
        {
            set { MarkUpdated(); _reportTypeDescription = value; }
            get { return _reportTypeDescription; }
        }
        
        public String ProjectName
        {
            set { MarkUpdated(); _projectName = value; }
            get { return _projectName; }
        }

        public DateTime ReportDateTime
        {
            set { MarkUpdated(); _reportDateTime = value; }
            get { return _reportDateTime; }
        }

        public String DataXML
        {
            set { MarkUpdated(); _dataXML = value; }
            get { return _dataXML; }
        }

        public int ReportType
        {
            set { MarkUpdated(); _reportType = value; }
            get { return _reportType; }
        }

        /// <summary>
        /// The navigator URLs do not mark the object updated and are never stored or loaded here.
        /// </summary>
        public String ExecuteNavigatorURL
        {
            set { _executeNavigatorURL = value; }
            get { return _executeNavigatorURL; }
        }

        public String EditNavigatorURL
        {
            set { _editNavigatorURL = value; }
            get { return _editNavigatorURL; }
        }

        /// <summary>
        /// This method is used internally by the application to delete a single instance of
        /// ReportInfo.
        /// </summary>
        /// <param name="transaction">
        /// A database transaction to attach to the delete process.
        /// </param>
        public override void Delete(IDbTransaction transaction)
        {
            ReportInfoDB.Delete(transaction, PrimaryKey);
        }

        /// <summary>
        /// This method is used internally by the application to save a single instance of
        /// ReportInfo.
        /// </summary>
        /// <param name="transaction">
        /// A database transaction to attach to the insert process.
        /// </param>
        public override void Insert(IDbTransaction transaction)
        {
            // Converts with ToUniversalTime, which treats an Unspecified kind as local; a value
            // already in UTC stays unchanged. The returned key replaces any earlier one.
            this.PrimaryKey = ReportInfoDB.Insert(transaction, this.GroupID, this.ReportID, this.ProjectID, this.Title, this.ReportDateTime.ToUniversalTime(), this.DataXML, this.ReportType);
        }

        /// <summary>
        /// This method is used internally by the application to update a single instance of
        /// ReportInfo.
        /// </summary>
        /// <param name="transaction">
        /// A database transaction to attach to the update process.
        /// </param>
        public override void Update(IDbTransaction transaction)
        {
            // The key, not GroupID or ReportID, selects the row, so changing those two properties
            // does not move the record.
            ReportInfoDB.Update(transaction, this.PrimaryKey, this.GroupID, this.ReportID, this.ProjectID, this.Title, this.ReportDateTime.ToUniversalTime(), this.DataXML, this.ReportType);
        }

        public static String GetUSMHierarchy(UInt32 _id)
        {
            return ReportInfoDB.GetUSMHierarchy(_id);
        }
    }

    /// <summary>
    /// Each Get method appends to the collection and opens its own system database connection.
    /// </summary>
    [Serializable]
    public class ReportInfos : DataCollection
    {
        /// <summary>
        /// This constructor should be used to create a new, empty collection of ReportInfo
        /// instances.
        /// </summary>
        public ReportInfos()
        {
            ObjectType = typeof(ReportInfo);
        }

        // Overloaded. Retrieves a list of all report instances in the system.
        public void GetAll(int userTimeZone)
        {
            ReportInfoDB.GetAll(this, userTimeZone);
        }

        // Overloaded. Retrieves a list of the report instances residing under a specified group
        // and with the specified name.
        public void GetByGroupIDAndName(int groupID, string title, int userTimeZone)
        {
            ReportInfoDB.GetByGroupIDAndName(this, groupID, title, userTimeZone);
        }

        // Overloaded. Retrieves the report instances with the specified report id.
        public void GetByReportID(int reportID, int userTimeZone)
        {
            ReportInfoDB.GetByReportID(this, reportID, userTimeZone);
        }

        // Overloaded. Retrieves all reports filed under a specified group.
        public void GetByGroupID(int groupID, int userTimeZone)
        {
            ReportInfoDB.GetByGroupID(this, groupID, userTimeZone);
        }

        // Overloaded. Retrieves all reports filed under a specified project.
        public void GetByProjectID(int projectID, int userTimeZone)
        {
            ReportInfoDB.GetByProjectID(this, projectID, userTimeZone);
        }
    }
}
