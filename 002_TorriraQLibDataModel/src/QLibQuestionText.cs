/*
 * Holds one question's short label, long label and message in one language, linked to the question
 * by QuestionId. The three label setters mark an Unmodified text Modified on change; QuestionId
 * and LangId are assigned without any state change.
 */
using System;

namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Question text
    /// </summary>
    public class QLibQuestionText : QLibItem
    {
        #region -- Fields --
        // Identifier (database)
        private int m_questionId;
        private string m_langId;

        // Fields (database).
        private string m_longLabel;
        private string m_shortLabel;
        private string m_message;
        #endregion

        #region -- Constructor --
        /// <summary>
        /// ID -1 makes the text New; the labels start empty rather than null.
        /// </summary>
        public QLibQuestionText()
            : base(-1)
        {
            m_longLabel = "";
            m_shortLabel = "";
            m_message = "";
        }

        public QLibQuestionText(int _id, int _questionId, string _langId, string _longLabel, string _shortLabel, string _message)
            : base(_id)
        {
            m_questionId = _questionId;
            // Lowered here as well as in the getter, so stored and returned values agree for texts
            // built this way.
            m_langId = _langId.ToLower();
            m_longLabel = _longLabel;
            m_shortLabel = _shortLabel;
            m_message = _message;
        }
        #endregion

        #region -- Properties --
        public int QuestionId
        {
            get { return m_questionId; }
            set { m_questionId = value; }
        }

        public string LangId
        {
            // Lower-cases on every read, so a text whose LangId was set to "EN" reports "en" while
            // the field keeps the original casing.
            get { return m_langId.ToLower(); }
            set { m_langId = value; }
        }

        public string LongLabel
        {
            get { return m_longLabel; }
            set
            {
                if (m_longLabel != value)
                {
                    m_longLabel = value;
                    SetStateModified();
                }
            }
        }

        public string ShortLabel
        {
            get { return m_shortLabel; }
            set
            {
                if (m_shortLabel != value)
                {
                    m_shortLabel = value;
                    SetStateModified();
                }
            }
        }

        public string Message
        {
            get { return m_message; }
            set
            {
                if (m_message != value)
                {
                    m_message = value;
                    SetStateModified();
                }
            }
        }
        #endregion
    }
}
