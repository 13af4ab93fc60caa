/*
 * Applies one update to a respondent field. The constructor picks a SQL template by field and
 * formats the column, table and key column into updateQuery. Execute runs it in a transaction with
 * @respondent, @newValue (or the tag) and an output @oldValue, and keeps the value read back. When
 * the field is ResIntervCall it also updates the location, and it writes a modification log when
 * asked to compare and the values differ. Failures are rolled back and reported through HasError,
 * ErrorReason and a false result, which ChangeManager logs.
 */
using System;
using Torrira.Common.DataAccessLayer;
using Torrira.Data;
using Torrira.Data.BusinessProcess;

namespace Torrira.Business.Respondents.ChangeManager
{
    /// <summary>
    /// Summary description for RespondentChange.
    /// </summary>
    [Serializable]
    public class RespondentChange : BaseChange
    {
        readonly RespondentFieldChange resField;
        object newValue;
        object oldValue;
        string tableName;
        string rspKey;
        string updateQuery;

        /// <summary>
        /// When true, Execute writes the modification log only if the old and new values differ
        /// ignoring case; when false, no log is written.
        /// </summary>
        bool CompareValues;
        object tag;

        const string SQL_ResetAssignment = @"UPDATE {0} SET [modified]=GETUTCDATE(),[ResIntervCall]='' WHERE [{1}]=@respondent;";

        const string SQL_UpdateRespondent =
        "SELECT @oldValue=[{0}] FROM {1} WHERE [{2}]=@respondent;" +
        "\nUPDATE {1} SET [modified]=GETUTCDATE(),[{0}]=@newValue WHERE [{2}]=@respondent;";

        /// <summary>
        /// Style 126 returns the old date as ISO 8601 text, and a null new value is stored as
        /// 1900-01-01 instead of NULL.
        /// </summary>
        const string SQL_UpdateRespondentCallBackDate =
 "SELECT @oldValue= CONVERT(VARCHAR(33), [{0}], 126) FROM {1} WHERE [{2}]=@respondent;" +
 "\nUPDATE {1} SET [modified]=GETUTCDATE(),[{0}]= ISNULL(@newValue,'1900-01-01 00:00:00.000') WHERE [{2}]=@respondent;";

        /// <summary>
        /// Same text as SQL_UpdateRespondent, but Initialize formats it with ResIntervCall as the
        /// column, so this field writes that column.
        /// </summary>
        const string SQL_UpdateRespondentBringCaseBack =
        "SELECT @oldValue=[{0}] FROM {1} WHERE [{2}]=@respondent;" +
        "\nUPDATE {1} SET [modified]=GETUTCDATE(),[{0}]=@newValue WHERE [{2}]=@respondent;";

        /// <summary>
        /// Writes without reading an old value; only UpdateRespondentLocation uses it.
        /// </summary>
        const string SQL_UpdateRespondentLocation =
        "UPDATE {1} SET [modified]=GETUTCDATE(),[{0}]=@newValue WHERE [{2}]=@respondent;";

        const string SQL_UndoRespondent =
        "UPDATE {1} SET [modified]=GETUTCDATE(),[{0}]=@oldValue WHERE [{2}]=@respondent;";

        /// <summary>
        /// A null or empty new value deletes the PIN row, and a missing row is inserted with the
        /// project and user ids formatted in as {0} and {1}; only an existing row yields an old
        /// value.
        /// </summary>
        const string SQL_UpdateRespondentPIN =
        "IF ISNULL(@newValue,'')  = '' DELETE RespondentPIN WHERE RspRespondent=@respondent ELSE IF NOT EXISTS ( SELECT * FROM RespondentPIN WHERE [RspRespondent]=@respondent )" +
        "\nINSERT INTO RespondentPIN ([RspRespondent],[RspPIN],[ProjectId],[modifiedBy],[modified]) VALUES (@respondent,@newValue,{0},{1},GETUTCDATE());" +
        "\nELSE" +
        "\nBEGIN" +
        "\nSELECT @oldValue=[RspPIN] FROM RespondentPIN WHERE [RspRespondent]=@respondent;" +
        "\nUPDATE RespondentPIN SET [RspPIN]=@newValue WHERE [RspRespondent]=@respondent;" +
        "\nEND";

        public RespondentChange(int _projectId,
                                string _respondentId, int _userId, RespondentFieldChange _resField, object _newValue, bool compareValues = false) : base(_projectId, _respondentId, _userId)
        {
            // resField must be assigned before Initialize, because the ResCallbackDate and default
            // branches format the field rather than the parameter.
            this.resField = _resField;
            CompareValues = compareValues;
            Initialize(_resField, _newValue, null);
        }

        public RespondentChange(int _projectId,
                                string _respondentId, int _userId, RespondentFieldChange _resField, object _newValue, object _tag, bool compareValues = false) : base(_projectId, _respondentId, _userId)
        {
            this.resField = _resField;
            CompareValues = compareValues;
            Initialize(_resField, _newValue, _tag);
        }

        /// <summary>
        /// Branches are tested in the order BringCaseBack, RspPin, ResCallbackDate, then the
        /// default, which uses the field's enum name as the Respondent column; tableName and rspKey
        /// are kept for UpdateRespondentLocation.
        /// </summary>
        void Initialize(RespondentFieldChange _resField, object _newValue, object _tag)
        {
            this.newValue = _newValue;
            this.tag = _tag;

            if (_resField == RespondentFieldChange.BringCaseBack)
            {
                tableName = "Respondent";
                rspKey = "ResRespondent";
                updateQuery = string.Format(SQL_UpdateRespondentBringCaseBack, RespondentFieldChange.ResIntervCall, tableName, rspKey);
            }
            else if (_resField == RespondentFieldChange.RspPin)
            {
                tableName = "RespondentPIN";
                rspKey = "RspRespondent";
                // ProjectId and UserID are already set by the base constructor, which runs before
                // this body.
                updateQuery = string.Format(SQL_UpdateRespondentPIN, ProjectId, UserID);
            }
            else if (_resField == RespondentFieldChange.ResCallbackDate)
            {
                tableName = "Respondent";
                rspKey = "ResRespondent";
                updateQuery = string.Format(SQL_UpdateRespondentCallBackDate, resField, tableName, rspKey);
            }
            else
            {
                tableName = "Respondent";
                rspKey = "ResRespondent";
                updateQuery = string.Format(SQL_UpdateRespondent, resField, tableName, rspKey);
            }
        }


        public override bool Execute()
        {
            VxDbClient myProjectClient = null;
            HasError = false;
            try
            {
                myProjectClient = BaseBusinessClass.CreateProjectDbClient(ProjectId);
                myProjectClient.BeginTransaction();
                var param_old = new VxDbParameter(VxDbType.Parameterized, "@oldValue", null);
                // Output direction with a size of 255 lets the value selected into @oldValue be
                // read back from param_old after ExecuteNonQuery.
                param_old.Direction = System.Data.ParameterDirection.Output;
                param_old.Size = 255;
                var dbParams =
                       new VxDbParameter[] {
                                            new VxDbParameter(VxDbType.Parameterized, "@respondent", Respondent),
                                            new VxDbParameter(VxDbType.Parameterized, "@newValue", newValue == null ? DBNull.Value : newValue),
                                            param_old
                                            };

                if (tag != null)
                {
                    // The same param_old object is reused, so oldValue is still captured when the
                    // tag is sent.
                    dbParams = new[] { new VxDbParameter(VxDbType.Parameterized, "@respondent", Respondent),
                                   new VxDbParameter(VxDbType.Parameterized, "@newValue", tag),
                                   param_old};
                }
                myProjectClient.ExecuteNonQuery(updateQuery, dbParams);
                oldValue = param_old.Value;

                // The location update shares this transaction, so it commits or rolls back with
                // the field change.
                if (resField == RespondentFieldChange.ResIntervCall)
                    UpdateRespondentLocation(myProjectClient);

                var oldValueString = oldValue == null ? "" : oldValue.ToString();
                // A null side compares as an empty string; e.g. old "abc" and new "ABC" compare
                // equal, so no log is written.
                var newValueString = newValue == null ? (tag == null ? "" : tag.ToString()) : newValue.ToString();

                if (string.Compare(oldValueString, newValueString, StringComparison.InvariantCultureIgnoreCase) != 0 && CompareValues)
                {
                    WriteModifLog(myProjectClient);
                }

                myProjectClient.CommitTransaction();
                return true;
            }
            catch (Exception e)
            {
                // myProjectClient is null only if creating the client failed, and then there is no
                // transaction to roll back.
                if (myProjectClient != null)
                {
                    myProjectClient.RollBackTransaction();
                }
                HasError = true;
                ErrorReason = e.Message;
                // ChangeManager logs this false result and leaves the change queued.
                return false;
            }
            finally
            {
                if (myProjectClient != null)
                {
                    myProjectClient.Dispose();
                }
            }
        }

        protected void UpdateRespondentLocation(VxDbClient _projectDbClient)
        {
            // Overwrites updateQuery, so a later Execute on this same object runs this location
            // query instead of the field update.
            updateQuery = string.Format(SQL_UpdateRespondentLocation, RespondentFieldChange.Location, tableName, rspKey);
            VxDbParameter[] myStoreParms =
                    {new VxDbParameter(VxDbType.Parameterized, "@respondent", Respondent),
                     new VxDbParameter(VxDbType.Parameterized, "@newValue", RespondentsManager.RespondentLocation.Server.ToString()),
                    };

            _projectDbClient.ExecuteNonQuery(updateQuery, myStoreParms);
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public RespondentFieldChange Field => resField;

        public object NewValue
        {
            get
            {
                return newValue;
            }
            set
            {
                newValue = value;
            }
        }

        public object OldValue
        {
            get => oldValue;
            set => oldValue = value;
        }

        public override string ToString()
        {
            // oldValue is null until Execute has run, which leaves an empty segment after the from
            // marker.
            return Respondent + " " + resField.ToString() + " ##Global_From## " + oldValue?.ToString() + " ##Global_To## " + newValue?.ToString();
        }


        /// <summary>
        /// Converts both values to log text by field name, then writes the log through the
        /// transaction's client, stamped with ChangeDate, which is the change's creation time
        /// rather than its execution time.
        /// </summary>
        void WriteModifLog(VxDbClient _dbClient)
        {
            string _newValue;
            switch (Field.ToString())
            {
                case ("ResCallbackDate"):
                    // "s" gives the sortable yyyy-MM-ddTHH:mm:ss form; a null NewValue logs as
                    // 1900-01-01T00:00:00.
                    _newValue = $"{Convert.ToDateTime(NewValue ?? "1900-01-01 00:00:00.000"):s}";
                    break;
                case ("ResActive"):
                case ("BringCaseBack"):
                case ("RestrictionOverride"):
                case ("CyclePhoneNumber"):
                    // A bool true logs as "1"; false, null and any non-bool value log as "0".
                    _newValue = $"{NewValue as System.Nullable<bool>}".ToUpper() == "TRUE" ? "1" : "0";
                    break;
                default:
                    // A value that is not a string logs as null.
                    _newValue = NewValue as string;
                    break;
            }
            string _oldValue;
            switch (Field.ToString())
            {
                case ("ResCallbackDate"):
                    // Convert.ToDateTime returns DateTime.MinValue for null, so a missing old
                    // value logs as 0001-01-01T00:00:00.
                    _oldValue = $"{Convert.ToDateTime(OldValue):s}";
                    break;
                case ("ResActive"):
                case ("BringCaseBack"):
                case ("RestrictionOverride"):
                case ("CyclePhoneNumber"):
                    _oldValue = $"{OldValue}";
                    break;
                default:
                    _oldValue = OldValue as string;
                    break;
            }
            RespondentsManager.WriteRespondentModifLog(Respondent, RespondentsManager.RespondentModifLogAction.Update, Field.ToString(), _newValue, _oldValue, RespondentsManager.ModifLogSource.Browse.ToString(), UserID, ChangeDate, _dbClient);
        }
    }
}
