/*
 * Groups what a questionnaire extract reports as unsupported, converted or not applied. Most
 * categories are lists of strings. Unsupported masks are kept as question-name and mask pairs, and
 * rotations that were not applied are kept as integers.
 */
using System.Collections.Generic;

namespace Torrira.Business.Acuity.DTO
{
    public class QuestionnaireExtractResult
    {
        /// <summary>
        /// Every list starts empty rather than null, so entries can be added and counted without
        /// null checks. The public setters can still replace a list with null.
        /// </summary>
        public QuestionnaireExtractResult()
        {
            QuestionMasks = new List<UnsuportedQuestionMask>();
            UnsupportedNestedRosters = new List<string>();
            Template5Conversions = new List<string>();
            TemplateTextConversions = new List<string>();
            TemplatePerPageSettings = new List<string>();
            UnsupportedMaxAnswersForCountinuous = new List<string>();
            ChoiceGridColumnColors = new List<string>();
            UnsupportedEliminateIf = new List<string>();
            NotAppliedRotations = new List<int>();
        }

        public List<UnsuportedQuestionMask> QuestionMasks { get; set; }
        public List<string> UnsupportedNestedRosters { get; set; }
        public List<string> Template5Conversions { get; set; }
        public List<string> TemplateTextConversions { get; set; }
        public List<string> TemplatePerPageSettings { get; set; }
        public List<string> UnsupportedMaxAnswersForCountinuous { get; set; }
        public List<string> ChoiceGridColumnColors { get; set; }
        public List<string> UnsupportedEliminateIf { get; set; }
        public List<int> NotAppliedRotations { get; set; }
    }

    /// <summary>
    /// Pairs a question name with its mask text. Both setters are public, so either value can
    /// change after construction.
    /// </summary>
    public class UnsuportedQuestionMask
    {
        public UnsuportedQuestionMask(string questionName, string mask)
        {
            QuestionName = questionName;
            Mask = mask;
        }

        public string QuestionName { get; set; }
        public string Mask { get; set; }
    }
}
