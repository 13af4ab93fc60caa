using System;

namespace Torrira.Data
{
    /// <summary>
    /// A named variable of a questionnaire: its alias, and the label shown for it.
    /// </summary>
    [Serializable]
    public class DBQuestionnaireVariable
    {
        private readonly string alias;
        private readonly string displayLabel;

        public DBQuestionnaireVariable(string _alias, string _displayLabel)
        {
            this.alias = _alias;
            this.displayLabel = _displayLabel;
        }

        public string Alias
        {
            get { return alias; }
        }

        public string DisplayLabel
        {
            get { return displayLabel; }
        }
    }
}
