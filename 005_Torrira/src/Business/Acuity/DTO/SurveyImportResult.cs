/*
 * Counts imported blocks, questions, logics and actions, plus the names in AppendedQuestions,
 * which stays null until assigned.
 */
using System.Collections.Generic;

namespace Torrira.Business.Acuity.DTO
{
    public class SurveyImportResult
    {
        public int ImportedBlocks { get; set; }
        public int ImportedQuestions { get; set; }
        public int ImportedLogics { get; set; }
        public int ImportedActions { get; set; }
        public IList<string> AppendedQuestions { get; set; }
    }
}
