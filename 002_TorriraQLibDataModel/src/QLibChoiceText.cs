/*
 * Stores the label of one choice in one language, tied to its choice by ChoiceId. Only Label marks
 * the text Modified; ChoiceId and LangId are set without any state change.
 */
namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Choice text
    /// </summary>
    public class QLibChoiceText : QLibItem
    {
        #region -- Fields --
        // Identifier (database)
        private int m_choiceId;

        // Identifier (database)
        private string m_langId = "";

        // Fields (database)
        private string m_label = "";
        #endregion

        #region -- Constructor --
        /// <summary>
        /// ID -1 makes the text New.
        /// </summary>
        public QLibChoiceText()
            : base(-1)
        {
        }

        public QLibChoiceText(int _id, int _choiceId, string _langId, string _label)
            : base(_id)
        {
            m_choiceId = _choiceId;
            // Lower-casing happens only here; a text made with the default constructor and the
            // LangId setter keeps the caller's casing, so "EN" stays "EN".
            m_langId = _langId.ToLower();
            m_label = _label;
        }
        #endregion

        #region -- Properties --
        public int ChoiceId
        {
            get { return m_choiceId; }
            set { m_choiceId = value; }
        }

        public string LangId
        {
            get { return m_langId; }
            set { m_langId = value; }
        }

        public string Label
        {
            get { return m_label; }
            set
            {
                if (m_label != value)
                {
                    m_label = value;
                    SetStateModified();
                }
            }
        }
        #endregion
    }
}
