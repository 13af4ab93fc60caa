/*
 * Holds one choice of a choice list: its list ID, position, code, skip target, display flags and
 * one text per language. Every scalar setter changes the field only when the new value differs and
 * then calls SetStateModified, so an Unmodified choice becomes Modified while a New or Deleted one
 * keeps its state. The text lookup and edit methods all go through GetTextByLangId, which finds
 * the first text of a language that is not marked Deleted. QLibChoiceList.AcceptChanges later
 * drops the deleted texts and accepts the rest.
 */
using System;
using System.Collections.Generic;

namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Choice
    /// </summary>
    public class QLibChoice : QLibItem
    {
        #region -- Fields --
        // Identifier (database)
        private int m_choiceListId;

        // Fields (database)
        private int m_position;
        private int m_label;
        private bool m_isFixed;
        private bool m_isInvisible;
        private bool m_isOpenEnd;
        private bool m_isNotAvailable;
        private bool m_isExclusive;
        private bool m_isDefault;
        private string m_code = String.Empty;
        private string m_skipTo = String.Empty;

        // Navigation property
        private List<QLibChoiceText> m_choiceTexts = new List<QLibChoiceText>();
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Public constructor
        /// </summary>
        public QLibChoice()
            : base(-1)
        {
        }

        /// <summary>
        /// An ID of -1 makes the choice New through the base constructor; any other ID leaves it
        /// Unmodified. The list ID is written to the field directly, so it does not alter the
        /// state.
        /// </summary>
        public QLibChoice(int _id, int _choiceListID)
            : base(_id)
        {
            m_choiceListId = _choiceListID;
        }

        /// <summary>
        /// Chains to the two-argument constructor, then assigns every field directly instead of
        /// through the setters, so a choice loaded with a real ID stays Unmodified.
        /// </summary>
        public QLibChoice(int _id, int _choiceListID, string _code, int _position, int _label,
            string _skipTo, bool _isFixed, bool _isInvisible, bool _isOpenEnd, bool _isNotAvailable, bool _isExclusive, bool _isDefault)
            : this(_id, _choiceListID)
        {
            m_code = _code;
            m_position = _position;
            m_label = _label;
            m_skipTo = _skipTo;
            m_isFixed = _isFixed;
            m_isInvisible = _isInvisible;
            m_isOpenEnd = _isOpenEnd;
            m_isNotAvailable = _isNotAvailable;
            m_isExclusive = _isExclusive;
            m_isDefault = _isDefault;
        }

        #endregion

        #region -- Properties --
        public int ChoiceListId
        {
            get { return m_choiceListId; }
            set
            {
                if (m_choiceListId != value)
                {
                    m_choiceListId = value;
                    SetStateModified();
                }
            }
        }

        public string Code
        {
            get { return m_code; }
            set
            {
                // Ordinal string comparison; setting null over the initial empty code counts as a
                // change and marks the choice Modified.
                if (m_code != value)
                {
                    m_code = value;
                    SetStateModified();
                }
            }
        }

        public int Position
        {
            get { return m_position; }
            set
            {
                if (m_position != value)
                {
                    m_position = value;
                    SetStateModified();
                }
            }
        }

        public int Label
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

        public string SkipTo
        {
            get { return m_skipTo; }
            set
            {
                if (m_skipTo != value)
                {
                    m_skipTo = value;
                    SetStateModified();
                }
            }
        }

        public bool IsFixed
        {
            get { return m_isFixed; }
            set
            {
                if (m_isFixed != value)
                {
                    m_isFixed = value;
                    SetStateModified();
                }
            }
        }

        public bool IsInvisible
        {
            get { return m_isInvisible; }
            set
            {
                if (m_isInvisible != value)
                {
                    m_isInvisible = value;
                    SetStateModified();
                }
            }
        }

        public bool IsOpenEnd
        {
            get { return m_isOpenEnd; }
            set
            {
                if (m_isOpenEnd != value)
                {
                    m_isOpenEnd = value;
                    SetStateModified();
                }
            }
        }

        public bool IsNotAvailable
        {
            get { return m_isNotAvailable; }
            set
            {
                if (m_isNotAvailable != value)
                {
                    m_isNotAvailable = value;
                    SetStateModified();
                }
            }
        }

        public bool IsExclusive
        {
            get { return m_isExclusive; }
            set
            {
                if (m_isExclusive != value)
                {
                    m_isExclusive = value;
                    SetStateModified();
                }
            }
        }

        public bool IsDefault
        {
            get { return m_isDefault; }
            set
            {
                if (m_isDefault != value)
                {
                    m_isDefault = value;
                    SetStateModified();
                }
            }
        }

        /// <summary>
        /// Replacing the list swaps the reference without touching the state; by default it starts
        /// as an empty list.
        /// </summary>
        public List<QLibChoiceText> ChoiceTexts
        {
            get { return m_choiceTexts; }
            set { m_choiceTexts = value; }
        }
        #endregion

        #region -- Methods --        
        /// <summary>
        /// Get choicetext by languageId
        /// </summary>
        /// <param name="_langId">languageId</param>
        /// <returns></returns>
        public QLibChoiceText GetTextByLangId(string _langId)
        {
            // Scans in list order and stops at the first match, so if two live texts share a
            // language only the earlier one is ever returned or updated.
            foreach (QLibChoiceText text in ChoiceTexts)
            {
                // Case-insensitive, since texts built with the full constructor hold a lower-cased
                // LangId.
                if (text.State != QLibItemState.Deleted && string.Equals(text.LangId, _langId, StringComparison.OrdinalIgnoreCase))
                    return text;
            }
            // Null means no text exists for the language, or every matching text is marked
            // Deleted.
            return null;
        }

        /// <summary>
        /// Returns an empty string, not null, when no live text exists for the language, so callers
        /// can use the result directly.
        /// </summary>
        public string GetText(string _langId)
        {
            QLibChoiceText text = GetTextByLangId(_langId);
            if(text!=null)
                return text.Label;
            return "";       
        }

        /// <summary>
        /// Updates the label of the live text for the language, which marks it Modified only if it
        /// was Unmodified, or else appends a new text with state New. The new text takes this
        /// choice's current ID, so for a choice that is itself still new the text's ChoiceId is -1.
        /// Its LangId is stored as passed, without lower-casing.
        /// </summary>
        public void SetChoiceTextByLanguageId(string _langId, string _value)
        {
            QLibChoiceText text = GetTextByLangId(_langId);

            if (text != null)
            {
                text.Label = _value;
                return;
            }

            text = new QLibChoiceText();
            text.Label = _value;
            text.LangId = _langId;
            text.ChoiceId = this.ID;

            ChoiceTexts.Add(text);
        }
        #endregion
    }
}
