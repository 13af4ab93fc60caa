using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    /// <summary>
    /// One row of QuestionnaireProcedure: the questions from FirstQuestion to LastQuestion, called
    /// from elsewhere in the questionnaire; at its end the interview goes back to the calling
    /// question or on to the next one.
    /// </summary>
    [Serializable]
    public class DBQuestionnaireProcedure
    {
        public DBQuestionnaireProcedure(DataRow _row)
        {
            ProcedureId = VxDataSetAccessor.GetFieldIntValue(_row, "ProcedureId", 0);
            FirstQuestion = VxDataSetAccessor.GetFieldStringValue(_row, "FirstQuestion", "");
            LastQuestion = VxDataSetAccessor.GetFieldStringValue(_row, "LastQuestion", "");
            GoToCallingQuestion = VxDataSetAccessor.GetFieldBoolValue(_row, "GoToCallingQuestion", false);
        }

        public int ProcedureId { get; private set; }
        public string FirstQuestion { get; private set; }
        public string LastQuestion { get; private set; }
        public bool GoToCallingQuestion { get; private set; }
    }
}
