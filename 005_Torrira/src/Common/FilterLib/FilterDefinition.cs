/*
 * Stores a respondent filter (title, equation, case restriction and the inherited filter
 * settings), moves it to and from XML through a DataSet built from an inline schema, and turns it
 * into SQL for a project's respondents. CreateDefinitionDataSet builds the tables from GetSchema.
 * SaveToDataSet writes every scalar into the single Filters row and every collection into its own
 * one-column table, and LoadFromDataSet reads them back, substituting defaults for anything
 * absent. The SQL generator combines equation and case restriction through GetFinalEquation,
 * parses the result against the project's questionnaire, and hands it to a
 * RespondentFilterGenerator whose lookups call back into the same parser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Torrira.Business.IntegrationService;
using Torrira.Business.IntegrationService.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.DateAndTime;
using Torrira.Common.Sql;
using Torrira.Common.SyntaxParser;
using Torrira.Data;
using Torrira.Parser;
using Torrira.Service;
using Tools = Torrira.Common.DateAndTime.Tools;

namespace Torrira.Common.FilterLib {
    /// <summary>
    /// Serializable filter whose persisted state is the column list in GetSchema. XML export, XML
    /// import and Clone all pass through that one DataSet layout, so a setting missing from the
    /// schema, SaveToDataSet or LoadFromDataSet is silently lost on any of those round trips.
    /// </summary>
    [Serializable()]
    public class FilterDefinition : RespondentFilterParameters, ICloneable {
        #region "fields"
        /// <summary>
        /// Table names are looked up in dataset.Tables by name. They must match the element names
        /// in GetSchema, because a mismatch yields a null table: FillStringCollection skips it,
        /// while FillCollectionTable and SetFilterInformation would throw.
        /// </summary>
        private const string FiltersTable = "Filters";
        /// <summary>
        /// Each collection table has a single string column named ID and holds one row per entry.
        /// </summary>
        private const string InterviewersTable = "Interviewers";
        private const string ResultCodesTable = "ResultCodes";
        private const string LastCallResultCodesTable = "LastCallResultCodes";
        private const string LanguagesTable = "Languages";
        private const string ViewAdditionColumnsTable = "ViewAdditionalColumns";
        private int filterid;
        private int projectid;
        private DateTime modifiedon;
        /// <summary>
        /// These start as empty strings, but caseRestrictionCriterion starts null. GetFinalEquation
        /// and IsEmpty test both with IsNullOrEmpty, so null and empty behave the same there.
        /// </summary>
        private string filtertitle = "";
        private string equation = "";
        private string caseRestrictionCriterion;
        #endregion
        #region "Dataser methods"
        /// <summary>
        /// Turns the schema text into a stream for ReadXmlSchema and then adds one blank Filters
        /// row. SetFilterInformation always writes to Rows[0], so that row has to exist before any
        /// value is stored.
        /// </summary>
        protected DataSet CreateDefinitionDataSet() {
            DataSet ds = new DataSet();
            MemoryStream stream = new MemoryStream();
            string xmlSchema = this.GetSchema();
            StreamWriter sw = new StreamWriter(stream);
            // Without AutoFlush the text would stay in the writer's buffer and ReadXmlSchema would
            // find an empty stream.
            sw.AutoFlush = true;
            sw.Write(xmlSchema);
            // Rewinds to the start so the reader sees the schema from its first byte, not the end
            // position the write left behind.
            stream.Position = 0;

            ds.ReadXmlSchema(stream);
            ds.Tables[FiltersTable].Rows.Add(ds.Tables[FiltersTable].NewRow());
            // The tables are already built from the stream at this point, so the DataSet no longer
            // needs it and closing the writer doesn't affect the result.
            sw.Close();
            return ds;
        }
        /// <summary>
        /// Appends one row whose ID column carries the given string. The table must already exist
        /// in the dataset.
        /// </summary>
        private void AddCollectionValue(DataSet dataset, string tablename, string id) {
            DataRow dr = dataset.Tables[tablename].NewRow();
            dr["ID"] = id;
            dataset.Tables[tablename].Rows.Add(dr);
        }
        #region " Filling the dataset"

        /// <summary>
        /// Appends each row's ID to the collection in table order without clearing it first.
        /// LoadFromDataSet clears beforehand through base.Reset. A table absent from the dataset
        /// adds nothing.
        /// </summary>
        protected void FillStringCollection(DataSet dataset, string tablename, WhereConditionStringCollection collection) {
            if (dataset.Tables[tablename] != null) {
                foreach (DataRow row in dataset.Tables[tablename].Rows) {
                    collection.Add((string)row["ID"]);
                }
            }
        }

        /// <summary>
        /// Same as FillStringCollection but into a plain list, used for the keyword table, which
        /// has no collection type of its own.
        /// </summary>
        protected void FillKeywordFilter(DataSet dataset, string tablename, List<string> KeywordFilter) {
            if (dataset.Tables[tablename] != null) {
                foreach (DataRow row in dataset.Tables[tablename].Rows) {
                    KeywordFilter.Add((string)row["ID"]);
                }
            }
        }

        /// <summary>
        /// Writes one row per entry of the inherited keywordFilter list. Unlike
        /// FillStringCollection it has no null-table guard, so the table must exist.
        /// </summary>
        protected void FillKeywordFilterTable(DataSet dataset, string tablename, List<string> keywordFilters) {
            foreach (string item in base.keywordFilter) {
                DataRow dr = dataset.Tables[tablename].NewRow();
                dr["ID"] = item;
                dataset.Tables[tablename].Rows.Add(dr);
            }
        }

        /// <summary>
        /// Walks the collection by index through Count and GetValue. A null collection writes
        /// nothing and leaves the table empty.
        /// </summary>
        protected void FillCollectionTable(DataSet dataset, string tablename, WhereConditionStringCollection collection) {
            if (null != collection) {
                for (int i = 0; i < collection.Count(); i++) {
                    AddCollectionValue(dataset, tablename, collection.GetValue(i));
                }
            }
        }
        #endregion

        /// <summary>
        /// Resets the inherited settings, then reads every scalar through GetFilterInformation,
        /// falling back on a default when the value is absent or null, and finally appends each
        /// collection table. Where the default is the property's own current value (ModifiedOn,
        /// RespondentCase, CyclePhoneNumber, RespondentState, LinkedToA4S), a missing value keeps
        /// whatever the object already held. For example, a dataset without ModifiedOn leaves
        /// modifiedon unchanged, since base.Reset cannot reach this class's private fields.
        /// </summary>
        public void LoadFromDataSet(DataSet dataset) {

            base.Reset();
            // Convert.ToInt32 accepts both the boxed int stored in the column and the boxed
            // default 0.
            this.filterid = Convert.ToInt32(this.GetFilterInformation(dataset, "FilterID", 0));
            this.projectid = Convert.ToInt32(this.GetFilterInformation(dataset, "ProjectID", 0));
            this.filtertitle = (string)this.GetFilterInformation(dataset, "FilterTitle", "");
            this.equation = (string)this.GetFilterInformation(dataset, "Equation", "");
            this.modifiedon = Convert.ToDateTime(this.GetFilterInformation(dataset, "ModifiedOn", this.modifiedon));
            // Stored as an int column and cast back to the enum. The schema gives this column a
            // default of 1, which new rows receive.
            this.RespondentCase = (CaseEnumeration)Convert.ToInt32(this.GetFilterInformation(dataset, "RespondentCase", this.RespondentCase));
            // The value given to every date and time bound that is missing from the dataset.
            DateTime emptydatetime = Tools.EmptyDateTime();
            // base class fields
            this.LastCallDateTime.SetStartDate(Convert.ToDateTime(this.GetFilterInformation(dataset, "LastCallStartDate", emptydatetime)));
            this.LastCallDateTime.SetEndDate(Convert.ToDateTime(this.GetFilterInformation(dataset, "LastCallEndDate", emptydatetime)));
            this.LastCallDateTime.SetStartTime(Convert.ToDateTime(this.GetFilterInformation(dataset, "LastCallStartTime", emptydatetime)));
            this.LastCallDateTime.SetEndTime(Convert.ToDateTime(this.GetFilterInformation(dataset, "LastCallEndTime", emptydatetime)));
            this.CallBackDateTime.SetStartDate(Convert.ToDateTime(this.GetFilterInformation(dataset, "CallBackStartDate", emptydatetime)));
            this.CallBackDateTime.SetEndDate(Convert.ToDateTime(this.GetFilterInformation(dataset, "CallBackEndDate", emptydatetime)));
            this.CallBackDateTime.SetStartTime(Convert.ToDateTime(this.GetFilterInformation(dataset, "CallBackStartTime", emptydatetime)));
            this.CallBackDateTime.SetEndTime(Convert.ToDateTime(this.GetFilterInformation(dataset, "CallBackEndTime", emptydatetime)));

            this.IsCallBack = Convert.ToBoolean(this.GetFilterInformation(dataset, "IsCallBack", false));
            this.IsNotRecoded = Convert.ToBoolean(this.GetFilterInformation(dataset, "IsNotRecoded", false));
            this.IsNotInClosedStrata = Convert.ToBoolean(this.GetFilterInformation(dataset, "IsNotInClosedStrata", false));
            this.IsLastCallDateTimeTreadtedSeperatly = Convert.ToBoolean(this.GetFilterInformation(dataset, "IsLastCallDateTimeTreadtedSeperatly", false));
            this.IsCallbackDateTimeTreatedSeperatly = Convert.ToBoolean(this.GetFilterInformation(dataset, "IsCallbackDateTimeTreatedSeperatly", false));
            this.CyclePhoneNumber = (CyclePhoneNumberEnum)Convert.ToInt32(this.GetFilterInformation(dataset, "CyclePhoneNumber", this.CyclePhoneNumber));
            this.QuestionHasOpenEnd = (string)this.GetFilterInformation(dataset, "QuestionHasOpenEnd", "");
            // The schema keeps these three enums as strings. Enum.Parse accepts either a member
            // name or a numeric string, so when the element is absent the default "-1" produces
            // the numeric value -1.
            this.DialingMode = (DialingModeEnum)Enum.Parse(typeof(DialingModeEnum), (string)this.GetFilterInformation(dataset, "DialingMode", "-1"));
            this.LastDialingMode = (HistoryDialingModeEnum)Enum.Parse(typeof(HistoryDialingModeEnum), (string)this.GetFilterInformation(dataset, "LastDialingMode", "-1"));
            this.TimeSlotMode = (TimeSlotModeEnum)Enum.Parse(typeof(TimeSlotModeEnum), (string)this.GetFilterInformation(dataset, "TimeSlotMode", "-1"));
            this.RespondentState = (RespondentStateEnum)Convert.ToInt32(this.GetFilterInformation(dataset, "RespondentState", this.RespondentState));
            this.CaseRestrictionCriterion = (string)this.GetFilterInformation(dataset, "CaseRestrictionCriterion", "");
            this.Location = (string)this.GetFilterInformation(dataset, "Location", "");
            // now read the collections
            this.FillStringCollection(dataset, InterviewersTable, this.InterviewerIds);
            this.FillStringCollection(dataset, ResultCodesTable, this.ResultCodes);
            this.FillStringCollection(dataset, LastCallResultCodesTable, this.LastCallResultCodes);
            this.FillStringCollection(dataset, LanguagesTable, this.Languages);
            this.FillStringCollection(dataset, ViewAdditionColumnsTable, this.ViewAdditionalColumns);
            // The keyword table's name is written out here rather than held in a constant. It must
            // still match the KeywordFilter element in GetSchema.
            this.FillKeywordFilter(dataset, "KeywordFilter", this.keywordFilter);
            this.TimeSlotId = (string)this.GetFilterInformation(dataset, "TimeSlotId", "");
            this.TimeSlotHitCount = (string)this.GetFilterInformation(dataset, "TimeSlotHitCount", "");
            this.TimeSlotOperator = (string)this.GetFilterInformation(dataset, "TimeSlotOperator", "");
            this.LinkedToA4S = (LinkedToA4SEnum)Convert.ToInt32(this.GetFilterInformation(dataset, "LinkedToA4S", this.LinkedToA4S));
        }
        /// <summary>
        /// Clear removes the rows of every table, including any blank Filters row, so a fresh row
        /// is added before the first SetFilterInformation. Moving any write above that line would
        /// index a missing Rows[0] and throw. The dataset must already carry the schema's tables
        /// and columns, and every named column must exist.
        /// </summary>
        protected void SaveToDataSet(DataSet dataset) {
            dataset.Clear();
            dataset.Tables[FiltersTable].Rows.Add(dataset.Tables[FiltersTable].NewRow());
            this.SetFilterInformation(dataset, "FilterID", this.filterid);
            this.SetFilterInformation(dataset, "ProjectID", this.projectid);
            this.SetFilterInformation(dataset, "FilterTitle", this.filtertitle);
            this.SetFilterInformation(dataset, "Equation", this.equation);
            this.SetFilterInformation(dataset, "ModifiedOn", this.modifiedon);
            this.SetFilterInformation(dataset, "RespondentCase", this.RespondentCase);

            //base class fields
            this.SetFilterInformation(dataset, "LastCallStartDate", this.LastCallDateTime.StartDate());
            this.SetFilterInformation(dataset, "LastCallEndDate", this.LastCallDateTime.EndDate());
            this.SetFilterInformation(dataset, "LastCallStartTime", this.LastCallDateTime.StartTime());
            this.SetFilterInformation(dataset, "LastCallEndTime", this.LastCallDateTime.EndTime());

            this.SetFilterInformation(dataset, "CallBackStartDate", this.CallBackDateTime.StartDate());
            this.SetFilterInformation(dataset, "CallBackEndDate", this.CallBackDateTime.EndDate());
            this.SetFilterInformation(dataset, "CallBackStartTime", this.CallBackDateTime.StartTime());
            this.SetFilterInformation(dataset, "CallBackEndTime", this.CallBackDateTime.EndTime());

            this.SetFilterInformation(dataset, "IsCallBack", this.IsCallBack);
            this.SetFilterInformation(dataset, "IsNotRecoded", this.IsNotRecoded);
            this.SetFilterInformation(dataset, "IsNotInClosedStrata", this.IsNotInClosedStrata);
            this.SetFilterInformation(dataset, "IsCallbackDateTimeTreatedSeperatly", this.IsCallbackDateTimeTreatedSeperatly);
            this.SetFilterInformation(dataset, "IsLastCallDateTimeTreadtedSeperatly", this.IsLastCallDateTimeTreadtedSeperatly);
            this.SetFilterInformation(dataset, "QuestionHasOpenEnd", this.QuestionHasOpenEnd);
            this.SetFilterInformation(dataset, "DialingMode", this.DialingMode);
            this.SetFilterInformation(dataset, "LastDialingMode", this.LastDialingMode);
            this.SetFilterInformation(dataset, "TimeSlotMode", this.TimeSlotMode);
            this.SetFilterInformation(dataset, "RespondentState", this.RespondentState);
            this.SetFilterInformation(dataset, "CyclePhoneNumber", this.CyclePhoneNumber);
            this.SetFilterInformation(dataset, "CaseRestrictionCriterion", this.CaseRestrictionCriterion);
            // fill the tables
            this.FillCollectionTable(dataset, InterviewersTable, this.InterviewerIds);
            this.FillCollectionTable(dataset, ResultCodesTable, this.ResultCodes);
            this.FillCollectionTable(dataset, LastCallResultCodesTable, this.LastCallResultCodes);
            this.FillCollectionTable(dataset, LanguagesTable, this.Languages);
            this.FillCollectionTable(dataset, ViewAdditionColumnsTable, this.ViewAdditionalColumns);
            this.FillKeywordFilterTable(dataset, "KeywordFilter", this.keywordFilter);
            this.SetFilterInformation(dataset, "LinkedToA4S", this.LinkedToA4S);
            this.SetFilterInformation(dataset, "Location", this.Location);
            this.SetFilterInformation(dataset, "TimeSlotId", this.TimeSlotId);
            this.SetFilterInformation(dataset, "TimeSlotOperator", this.TimeSlotOperator);
            this.SetFilterInformation(dataset, "TimeSlotHitCount", this.TimeSlotHitCount);
        }
        /// <summary>
        /// Loads this filter from XML in the format GetXMLFilterDefinition produces. IgnoreSchema
        /// makes the GetSchema tables the only structure used, so elements the schema doesn't
        /// declare are dropped.
        /// </summary>
        public void SetFilterDefinitionFromXML(string dataXML) {
            MemoryStream memorystream = new MemoryStream();
            StreamWriter sw = new StreamWriter(memorystream);
            sw.AutoFlush = true;
            sw.Write(dataXML);
            memorystream.Position = 0;
            DataSet ds = this.CreateDefinitionDataSet();
            // Removes the blank row added by CreateDefinitionDataSet. Without this, that empty row
            // would stay at Rows[0], the row read from the XML would come second, and
            // GetFilterInformation would see only nulls and return defaults for everything.
            ds.Clear();
            ds.ReadXml(memorystream, XmlReadMode.IgnoreSchema);
            this.LoadFromDataSet(ds);
            // The XML is already read into the DataSet here, so closing the writer and its stream
            // only releases them.
            sw.Close();
        }
        #endregion
        #region "Public methods"
        public FilterDefinition() {
        }
        /// <summary>
        /// Serializes the current settings as DataSet XML. Passing the string to
        /// SetFilterDefinitionFromXML restores every field SaveToDataSet writes.
        /// </summary>
        public string GetXMLFilterDefinition() {
            DataSet ds = this.CreateDefinitionDataSet();
            this.SaveToDataSet(ds);
            return ds.GetXml();
        }
        /// <summary>
        /// Returns the same data as GetXMLFilterDefinition but as the filled DataSet, with one
        /// Filters row plus one table per collection.
        /// </summary>
        public DataSet GetFilterDefinitionDataSet() {
            DataSet ds = this.CreateDefinitionDataSet();
            this.SaveToDataSet(ds);
            return ds;
        }

        /// <summary>
        /// Combines the equation with the case restriction so the restriction applies to every
        /// query. For example, equation "A=1" with restriction "B=2" gives "(A=1) AND (B=2)". The
        /// brackets keep an OR inside either part from escaping the AND.
        /// </summary>
        public string GetFinalEquation() {
            // if user define case restriction AND definition and equation isn't Empty.
            if (string.IsNullOrEmpty(this.equation) == false && string.IsNullOrEmpty(this.caseRestrictionCriterion) == false) {
                // Added brackets to ensure that nothing effect other rule from self. ( case restriction should always effect every query)  
                return "(" + this.equation + ") AND (" + this.caseRestrictionCriterion + ")";
            }

            // Equation empty, restriction set: the restriction alone is the filter, e.g. "B=2".
            if (string.IsNullOrEmpty(this.caseRestrictionCriterion) == false) {
                return this.caseRestrictionCriterion;
            }
            // Restriction null or empty: the equation is returned as stored, which may itself be
            // empty or null.
            return this.equation;
        }
        #endregion
        #region "Property access"
        /// <summary>
        /// Returns defaultvalue when the Filters table is missing, has no row, lacks the column, or
        /// holds DBNull in it. Otherwise it returns the stored object from Rows[0]. For example,
        /// XML without a FilterTitle element still has the FilterTitle column from the schema, but
        /// its value is DBNull, so the caller gets "".
        /// </summary>
        private object GetFilterInformation(DataSet dataset, string id, object defaultvalue) {
            if (!dataset.Tables.Contains(FiltersTable))
                return defaultvalue;
            if (dataset.Tables[FiltersTable].Rows.Count == 0)
                return defaultvalue;
            if (!dataset.Tables[FiltersTable].Columns.Contains(id))
                return defaultvalue;
            if (dataset.Tables[FiltersTable].Rows[0].IsNull(id))
                return defaultvalue;
            return dataset.Tables[FiltersTable].Rows[0][id];
        }
        /// <summary>
        /// Writes straight into Rows[0] with no checks. The Filters row and the named column must
        /// both exist, which SaveToDataSet ensures by adding the row first and relying on the
        /// schema's columns.
        /// </summary>
        private void SetFilterInformation(DataSet dataset, string id, object val) {
            dataset.Tables[FiltersTable].Rows[0][id] = val;
        }
        #region "public accessors"
        public int FilterID {
            get { return this.filterid; }
            set { this.filterid = value; }
        }
        public int ProjectID {
            get { return this.projectid; }
            set { this.projectid = value; }
        }
        public string FilterTitle {
            get { return this.filtertitle; }
            set { this.filtertitle = value; }
        }
        public string Equation {
            get { return this.equation; }
            set { this.equation = value; }
        }
        public string CaseRestrictionCriterion {
            get { return this.caseRestrictionCriterion; }
            set { this.caseRestrictionCriterion = value; }
        }
        public DateTime ModifiedOn {
            get { return this.modifiedon; }
            set { this.modifiedon = value; }
        }
        /// <summary>
        /// True only when every inherited setting is empty and neither the equation nor the case
        /// restriction holds text. A filter with only a restriction is therefore not empty.
        /// </summary>
        public override bool IsEmpty {
            get { return base.IsEmpty && string.IsNullOrEmpty(this.equation) && string.IsNullOrEmpty(this.caseRestrictionCriterion); }
        }
        #endregion
        #endregion
        #region ICloneable Members
        /// <summary>
        /// Builds the XSD that gives every DataSet here its shape: a Filters table with one typed
        /// column per scalar setting, where RespondentCase and RespondentState default to 1, and
        /// six collection tables, each with a single ID string column. A new persisted setting
        /// needs an element here as well as a write in SaveToDataSet and a read in LoadFromDataSet.
        /// </summary>
        private string GetSchema() {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?> \r\n");
            sb.Append("<xs:schema targetNamespace=\"http://tempuri.org/XMLSchema.xsd\" elementFormDefault=\"qualified\"\r\n");
            sb.Append("xmlns=\"http://tempuri.org/XMLSchema.xsd\" xmlns:mstns=\"http://tempuri.org/XMLSchema.xsd\"\r\n");
            sb.Append("xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\">\r\n");
            sb.Append("<xs:element name=\"Filters\">\r\n");
            sb.Append("<xs:complexType>\r\n");
            sb.Append(" <xs:sequence>\r\n");
            sb.Append(" <xs:element name=\"FilterID\" type=\"xs:int\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"ProjectID\" type=\"xs:int\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"FilterTitle\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"RespondentCase\" type=\"xs:int\" minOccurs=\"0\" default=\"1\" />\r\n");
            sb.Append("<xs:element name=\"Equation\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"ModifiedOn\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"LastCallStartDate\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"LastCallEndDate\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"LastCallStartTime\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"LastCallEndTime\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"CallBackStartDate\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"CallBackEndDate\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"CallBackStartTime\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"CallBackEndTime\" type=\"xs:dateTime\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"IsCallBack\" type=\"xs:boolean\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"IsNotRecoded\" type=\"xs:boolean\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"IsNotInClosedStrata\" type=\"xs:boolean\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"QuestionHasOpenEnd\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"DialingMode\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"LastDialingMode\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"TimeSlotMode\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"RespondentState\" type=\"xs:int\" minOccurs=\"0\" default=\"1\" />\r\n");
            sb.Append("<xs:element name=\"CaseRestrictionCriterion\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"LinkedToA4S\" type=\"xs:int\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"IsCallbackDateTimeTreatedSeperatly\" type=\"xs:boolean\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"IsLastCallDateTimeTreadtedSeperatly\" type=\"xs:boolean\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"CyclePhoneNumber\" type=\"xs:int\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"Location\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"TimeSlotId\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"TimeSlotHitCount\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("<xs:element name=\"TimeSlotOperator\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("</xs:sequence>\r\n");
            sb.Append("</xs:complexType>\r\n");
            sb.Append("</xs:element>\r\n");
            sb.Append("<xs:element name=\"Interviewers\">\r\n");
            sb.Append("<xs:complexType>\r\n");
            sb.Append("<xs:sequence>\r\n");
            sb.Append("<xs:element name=\"ID\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("</xs:sequence>\r\n");
            sb.Append("</xs:complexType>\r\n");
            sb.Append("</xs:element>\r\n");
            sb.Append("<xs:element name=\"ResultCodes\">\r\n");
            sb.Append("<xs:complexType>\r\n");
            sb.Append("<xs:sequence>\r\n");
            sb.Append("<xs:element name=\"ID\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("</xs:sequence>\r\n");
            sb.Append("</xs:complexType>\r\n");
            sb.Append("</xs:element>\r\n");
            sb.Append("<xs:element name=\"ViewAdditionalColumns\">\r\n");
            sb.Append("<xs:complexType>\r\n");
            sb.Append("<xs:sequence>\r\n");
            sb.Append("<xs:element name=\"ID\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("</xs:sequence>\r\n");
            sb.Append("</xs:complexType>\r\n");
            sb.Append("</xs:element>\r\n");
            sb.Append("<xs:element name=\"LastCallResultCodes\">\r\n");
            sb.Append("<xs:complexType>\r\n");
            sb.Append("<xs:sequence>\r\n");
            sb.Append("<xs:element name=\"ID\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("</xs:sequence>\r\n");
            sb.Append("</xs:complexType>\r\n");
            sb.Append("</xs:element>\r\n");
            sb.Append("<xs:element name=\"Languages\">\r\n");
            sb.Append("<xs:complexType>\r\n");
            sb.Append("<xs:sequence>\r\n");
            sb.Append("<xs:element name=\"ID\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("</xs:sequence>\r\n");
            sb.Append("</xs:complexType>\r\n");
            sb.Append("</xs:element>\r\n");
            sb.Append("<xs:element name=\"KeywordFilter\">\r\n");
            sb.Append("<xs:complexType>\r\n");
            sb.Append("<xs:sequence>\r\n");
            sb.Append("<xs:element name=\"ID\" type=\"xs:string\" minOccurs=\"0\" />\r\n");
            sb.Append("</xs:sequence>\r\n");
            sb.Append("</xs:complexType>\r\n");
            sb.Append("</xs:element>\r\n");
            sb.Append("</xs:schema>\r\n");
            return sb.ToString();
        }
        /// <summary>
        /// Copies the filter by saving it into a fresh schema DataSet and loading that into a new
        /// instance. Only values that SaveToDataSet writes are carried over, so UserGMTHourBias and
        /// UserTimeZone, which the SQL generator sets, start at their defaults on the copy. No
        /// blank row is added here because SaveToDataSet clears and adds its own.
        /// </summary>
        public object Clone() {
            FilterDefinition filter = new FilterDefinition();

            DataSet ds = new DataSet();
            MemoryStream stream = new MemoryStream();
            string xmlSchema = GetSchema();
            StreamWriter sw = new StreamWriter(stream);
            sw.AutoFlush = true;
            sw.Write(xmlSchema);
            stream.Position = 0;
            ds.ReadXmlSchema(stream);
            this.SaveToDataSet(ds);
            filter.LoadFromDataSet(ds);

            return filter;
        }
        #endregion
    }

    /// <summary>
    /// Thrown by the SQL generator when the filter's final equation fails to parse. The message is
    /// the parser's error text.
    /// </summary>
    public class RespondentFilterException : System.Exception {
        public RespondentFilterException() {
        }
        public RespondentFilterException(string message)
            : base(message) {
        }
    }
    /// <summary>
    /// Builds SQL over the respondent table for one project from a FilterDefinition. Each query
    /// method writes the user's time zone into the filter, parses GetFinalEquation, throws
    /// RespondentFilterException on a parse error, and then asks a new RespondentFilterGenerator
    /// for the statement. With no filter, the count and highest-ID methods fall back to fixed
    /// queries over all respondents.
    /// </summary>
    [Serializable()]
    public class RespondentSqlStatementGeneratorFromFilter : Torrira.Data.BaseBusinessClass {
        /// <summary>
        /// What a caller generates the query for, passed as the maximum of results: Quota (0)
        /// keeps them all.
        /// </summary>
        public enum SqlGeneratorProcessType {
            Quota = 0
        }
        /// <summary>
        /// Held by reference, not copied, so the time zone values the query methods write are
        /// visible to the caller's FilterDefinition.
        /// </summary>
        private FilterDefinition filterDefinition;
        private readonly Torrira.Parser.RespondentFilterGeneratorOptions _options;
        /// <summary>
        /// Built once in the constructor from the project's questionnaire and reused by every query
        /// method, both to parse the equation and to answer the generator's lookups.
        /// </summary>
        private Torrira.Common.SyntaxParser.EquationParser parser = null;
        private int projectId;
        private int userTimeZone;
        /// <summary>
        /// Passed to the generator only by GetFilteredRespondentQuery. The count and highest-ID
        /// queries ignore it.
        /// </summary>
        private int maxResults;
        private bool is4ASEnabled;

        /// <summary>
        /// Uses the default generator options, otherwise identical to the full constructor.
        /// </summary>
        public RespondentSqlStatementGeneratorFromFilter(int projectId, FilterDefinition filterDefinition, int userTimeZone = 0, int maxResults = 0, bool isA4SEnabled = false)
            : this(projectId, filterDefinition, RespondentFilterGeneratorOptions.Default, userTimeZone, maxResults, isA4SEnabled) {
        }
        /// <summary>
        /// Loads the project's questionnaire here, so that lookup happens once per generator
        /// instance rather than once per query.
        /// </summary>
        public RespondentSqlStatementGeneratorFromFilter(int projectId, FilterDefinition filterDefinition, RespondentFilterGeneratorOptions options, int userTimeZone = 0, int maxResults = 0, bool isA4SEnabled = false) {
            this.filterDefinition = filterDefinition;
            _options = options;
            this.projectId = projectId;
            this.userTimeZone = userTimeZone;
            this.maxResults = maxResults;
            this.is4ASEnabled = isA4SEnabled;

            parser = new Torrira.Common.SyntaxParser.EquationParser(QuestionnaireManager.GetQuestionnaireForProject(projectId));
        }
        /// <summary>
        /// Returns the filtered respondent query, or only the respondent-ID query when
        /// _respondentIdsOnly is true, using the options and maxResults given to the constructor.
        /// It returns an empty string when there is no filter.
        /// </summary>
        public string GetFilteredRespondentQuery(bool _respondentIdsOnly = false) {

            if (filterDefinition != null) {
                // The bias is fetched for the stored time zone and written onto the filter so the
                // generator can shift date and time bounds for the user.
                filterDefinition.UserGMTHourBias = InternationalService.Instance.GetTimeZoneGMTBias(this.userTimeZone);
                filterDefinition.UserTimeZone = this.userTimeZone;
                string queryStr;

                // A null final equation is parsed as an empty string.
                string finalEquation = filterDefinition.GetFinalEquation() ?? "";
                ParsingResult result = parser.ParseEquation(finalEquation);
                if (parser.HasError)
                    throw new RespondentFilterException(parser.ParsingErrorMessage);
                // Only this method passes the constructor's options and result limit to the
                // generator.
                RespondentFilterGenerator generator = new RespondentFilterGenerator(_options,maxResults);


                // Let the generator resolve value ranges and question choices through the parser
                // that parsed the equation, so both use the same questionnaire.
                generator.OnResolveRangeValues += new ResolveRangeValuesDelegate(parser.ResolveRangeValues);
                generator.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(parser.ResolveQuestionChoices);
                generator.EnableA4S = this.is4ASEnabled;
                if (_respondentIdsOnly) {
                    queryStr = generator.buildRespondentIdsQuery("", result, filterDefinition, false, this.projectId);
                }
                else {
                    queryStr = generator.buildRespondentsQuery("", result, filterDefinition, false, this.projectId);
                }
                return queryStr;
            }
            return ("");
        }

        /// <summary>
        /// Returns a count statement without running it. With no filter it counts every respondent;
        /// otherwise it uses a generator with default construction.
        /// </summary>
        public string GetFilteredRespondentQueryForCount() {
            string queryStr;
            if (filterDefinition == null) {
                queryStr = "select count(resrespondent) from respondent WITH(NOLOCK) ";
            }
            else {
                filterDefinition.UserGMTHourBias = InternationalService.Instance.GetTimeZoneGMTBias(this.userTimeZone);
                filterDefinition.UserTimeZone = this.userTimeZone;

                ParsingResult result = parser.ParseEquation(filterDefinition.GetFinalEquation());
                if (parser.HasError)
                    throw new RespondentFilterException(parser.ParsingErrorMessage);
                RespondentFilterGenerator generator = new RespondentFilterGenerator();
                generator.OnResolveRangeValues += new ResolveRangeValuesDelegate(parser.ResolveRangeValues);
                generator.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(parser.ResolveQuestionChoices);
                generator.EnableA4S = this.is4ASEnabled;
                queryStr = generator.buildRespondentCountQuery("", result, filterDefinition);
            }
            BaseBusinessClass.CreateProjectDbClient(projectId);
            return queryStr;
        }

        /// <summary>
        /// Runs a count of the respondents the filter matches and returns it. With a filter, the
        /// statement comes from a generator built with RespondentQueryHelper.Options, and its
        /// parameter values come from RespondentQueryHelper for this filter. The unfiltered query
        /// needs none, so it passes null.
        /// </summary>
        public int TestFilter() {
            string queryStr;
            VxDbParameter[] queryStrParam;

            if (filterDefinition == null) {
                queryStr = "select count(resrespondent) from respondent   WITH(NOLOCK) ";
                queryStrParam = null;
            }
            else {
                filterDefinition.UserGMTHourBias = InternationalService.Instance.GetTimeZoneGMTBias(this.userTimeZone);
                filterDefinition.UserTimeZone = this.userTimeZone;

                ParsingResult result = parser.ParseEquation(filterDefinition.GetFinalEquation());
                if (parser.HasError)
                    throw new RespondentFilterException(parser.ParsingErrorMessage);
                RespondentFilterGenerator generator = new RespondentFilterGenerator(RespondentQueryHelper.Options);
                generator.OnResolveRangeValues += new ResolveRangeValuesDelegate(parser.ResolveRangeValues);
                generator.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(parser.ResolveQuestionChoices);
                generator.EnableA4S = this.is4ASEnabled;
                queryStr = generator.buildRespondentCountQuery("", result, filterDefinition);
                queryStrParam = RespondentQueryHelper.GetQueryRespondentsIdsParams(filterDefinition, null);
            }
            var db = BaseBusinessClass.CreateProjectDbClient(projectId);
            var count =  db.RetrieveScalar(queryStr, queryStrParam);
            // The cast expects the scalar to be a boxed int, which a SQL count returns.
            return (int)count;
        }

        /// <summary>
        /// Returns the largest respondent ID the filter matches. Unlike the other builders, this
        /// one doesn't set EnableA4S on its generator.
        /// </summary>
        public long GetHighestRespondentWithFilter() {
            String queryStr;

            if (filterDefinition == null) {
                // isnull turns an empty table into 0, and the cast to bigint makes the scalar a
                // boxed long so the unboxing below succeeds.
                queryStr = "select cast(isnull(max(ResRespondent),0)as bigint) from Respondent   WITH(NOLOCK) ";
            }
            else {
                filterDefinition.UserGMTHourBias = InternationalService.Instance.GetTimeZoneGMTBias(this.userTimeZone);
                filterDefinition.UserTimeZone = this.userTimeZone;

                // The final equation is parsed here, so the case restriction is part of this query.
                ParsingResult result = parser.ParseEquation(filterDefinition.GetFinalEquation());
                if (parser.HasError)
                    throw new RespondentFilterException(parser.ParsingErrorMessage);
                RespondentFilterGenerator generator = new RespondentFilterGenerator();
                generator.OnResolveRangeValues += new ResolveRangeValuesDelegate(parser.ResolveRangeValues);
                generator.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(parser.ResolveQuestionChoices);
                queryStr = generator.buildRespondentHighestQuery("", result, filterDefinition);
            }
            // Runs whichever statement was built against the project's database. The generated
            // query must also yield a single bigint-compatible value for this cast.
            return (long)(BaseBusinessClass.CreateProjectDbClient(projectId).RetrieveScalar(queryStr));

        }
    }
}
