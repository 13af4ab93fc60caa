/*
 * Per-language translation counts: each entry pairs a language string with a count, and the list
 * starts null.
 */
using System.Collections.Generic;

namespace Torrira.Business.Acuity.DTO
{
    public class SurveyTranslateResult
    {
        public IList<SurveyTranslateLanguageResult> ImportedLanguages { get; set; }
    }

    public class SurveyTranslateLanguageResult
    {
        public int Count { get; set; }

        public string Language { get; set; }
    }
}
