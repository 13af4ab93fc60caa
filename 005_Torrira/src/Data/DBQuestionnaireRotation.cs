using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    /// <summary>
    /// One row of QuestionnaireRotation: the questions from FirstQuestion to LastQuestion are
    /// rotated in blocks of BlockSize, possibly in step with another rotation.
    /// </summary>
    [Serializable]
    public class DBQuestionnaireRotation
    {
        public DBQuestionnaireRotation(DataRow _row)
        {
            RotationId = VxDataSetAccessor.GetFieldIntValue(_row, "RotationId", 0);
            RotationType = VxDataSetAccessor.GetFieldIntValue(_row, "RotationType", 0);
            SyncWithRotationId = VxDataSetAccessor.GetFieldIntValue(_row, "SyncWithRotationId", 0);
            BlockSize = VxDataSetAccessor.GetFieldIntValue(_row, "BlockSize", 1);
            FirstQuestion = VxDataSetAccessor.GetFieldStringValue(_row, "FirstQuestion", "");
            LastQuestion = VxDataSetAccessor.GetFieldStringValue(_row, "LastQuestion", "");
        }

        public int RotationId { get; private set; }
        public int RotationType { get; private set; }
        public int SyncWithRotationId { get; private set; }
        public int BlockSize { get; private set; }
        public string FirstQuestion { get; private set; }
        public string LastQuestion { get; private set; }
        /// <summary>
        /// Set by whoever has taken the rotation into account.
        /// </summary>
        public bool Applied { get; set; }

        public int FirstQuestionPosition(DBQuestionnaire _questionnaire)
        {
            return _questionnaire.GetQuestionByAlias(FirstQuestion).Position;
        }

        public int LastQuestionPosition(DBQuestionnaire _questionnaire)
        {
            return _questionnaire.GetQuestionByAlias(LastQuestion).Position;
        }
    }
}
