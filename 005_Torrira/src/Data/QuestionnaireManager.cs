using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Torrira.Data
{
    /// <summary>
    /// Keeps one opened DBQuestionnaire per questionnaire id, shared by every caller, and the
    /// questionnaire id of each project. A questionnaire reads its tables from the system
    /// database on first use (see DBQuestionnaire).
    /// </summary>
    public static class QuestionnaireManager
    {
        private static readonly object syncRoot = new object();
        private static readonly Dictionary<int, DBQuestionnaire> questionnaires = new Dictionary<int, DBQuestionnaire>();
        private static readonly Dictionary<int, int> projectQuestionnaires = new Dictionary<int, int>();

        /// <summary>
        /// Null when the directory server knows no such questionnaire.
        /// </summary>
        public static DBQuestionnaire GetQuestionnaire(int _questionnaireId)
        {
            lock (syncRoot)
            {
                DBQuestionnaire questionnaire;
                if (questionnaires.TryGetValue(_questionnaireId, out questionnaire))
                    return questionnaire;
                questionnaire = new DBQuestionnaire();
                if (!questionnaire.Open((uint)_questionnaireId))
                    return null;
                questionnaires[_questionnaireId] = questionnaire;
                return questionnaire;
            }
        }

        /// <summary>
        /// The questionnaire of the project; null when the project or its questionnaire is missing.
        /// </summary>
        public static DBQuestionnaire GetQuestionnaireForProject(int _projectId)
        {
            int questionnaireId;
            lock (syncRoot)
            {
                if (projectQuestionnaires.TryGetValue(_projectId, out questionnaireId))
                    return GetQuestionnaire(questionnaireId);
            }
            DBQuestionnaire questionnaire = new DBQuestionnaire();
            if (!questionnaire.OpenFromProject((uint)_projectId))
                return null;
            lock (syncRoot)
            {
                questionnaireId = (int)questionnaire.ID;
                projectQuestionnaires[_projectId] = questionnaireId;
                if (!questionnaires.ContainsKey(questionnaireId))
                    questionnaires[questionnaireId] = questionnaire;
                return questionnaires[questionnaireId];
            }
        }

        /// <summary>
        /// Drops the cached questionnaire, so the next call reads it again.
        /// </summary>
        public static void ClearQuestionnaireCache(int _questionnaireId)
        {
            lock (syncRoot)
            {
                questionnaires.Remove(_questionnaireId);
            }
        }

        /// <summary>
        /// The questions (DBQuestion) in questionnaire order.
        /// </summary>
        public static IEnumerable GetQuestionListByQuestionnaireId(int _questionnaireId)
        {
            return GetQuestionnaire(_questionnaireId).QuestionList;
        }

        /// <summary>
        /// The interruption codes (INT) of the project's questionnaire: Code, Text, CODETEXT.
        /// </summary>
        public static DataTable GetProjectInterruptionCodes(int _projectId)
        {
            return GetQuestionnaireForProject(_projectId).GetInterruptionCodes();
        }
    }
}
