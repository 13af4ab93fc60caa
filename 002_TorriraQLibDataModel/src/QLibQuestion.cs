/*
 * Models a question with answer limits, layout and elimination settings, routing strings, texts
 * per language and an optional attached choice list. Most setters change the field only on a real
 * difference and then call SetStateModified. The choice list is held both as an object and as an
 * ID that the ChoiceList setter keeps in step. AcceptChanges and ToDataSet cascade to the texts
 * and the attached list, so one call commits or exports the whole question.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Question
    /// </summary>
    public class QLibQuestion : QLibItem
    {
        #region -- Fields --
        // Identifier (database -1 for new or unknown item)
        private int m_webToolId;
        /// <summary>
        /// Used only while no ChoiceList object is attached; the ChoiceList setter keeps it equal
        /// to that list's ID, or -1 after detaching.
        /// </summary>
        private int m_choiceListId;

        // Properties (database).
        private int m_minAnswers;
        private int m_maxAnswers;
        private bool m_hasOpenEnd;
        /// <summary>
        /// Starts null; the Mask setter turns a later null into an empty string.
        /// </summary>
        private string m_mask;
        private int m_codeWidth;
        private int m_choicesColumnCount;
        private bool m_choicesVerticalLayout;
        private int m_eliminateChoicesUpTo;
        private string m_eliminateChoicesAccordingTo = "";
        private string m_skipTo = "";

        private string m_elseTo = "";
        private string m_condition = "";

        private int m_choiceOrdering;
        /// <summary>
        /// Separate from the base item's last-modified field, which SetStateModified stamps; this
        /// one is set only by the constructors and the LastModified property here.
        /// </summary>
        private DateTime m_lastModified;

        // Navigational properties.
        private QLibChoiceList m_choiceList;
        private List<QLibQuestionText> m_questionTexts = new List<QLibQuestionText>();
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Public constructor
        /// </summary>
        public QLibQuestion()
            : base(-1)
        {
            // Local time, whereas the base field is initialised with UTC.
            m_lastModified = DateTime.Now;
        }

        public QLibQuestion(int _id, string _name)
            : base(_id)
        {
            this.Name = _name;
            m_lastModified = DateTime.Now;
        }
        #endregion

        #region -- Properties --
        public int WebToolID
        {
            get { return m_webToolId; }
            set
            {
                if (m_webToolId != value)
                {
                    m_webToolId = value;
                    SetStateModified();
                }
            }
        }

        /// <summary>
        /// Prefers the attached list's ID, so after ChoiceList is set to a list with ID 7 this
        /// returns 7 whatever was stored. The setter only stores the ID, does not mark the question
        /// Modified, and is ignored by the getter while a list is attached.
        /// </summary>
        public int ChoiceListId
        {
            get
            {
                if (this.ChoiceList == null)
                    return m_choiceListId;

                return this.ChoiceList.ID;
            }
            set
            {
                m_choiceListId = value;
            }
        }

        public int MinAnswers
        {
            get { return m_minAnswers; }
            set
            {
                if (m_minAnswers != value)
                {
                    m_minAnswers = value;
                    SetStateModified();
                }
            }
        }

        public int MaxAnswers
        {
            get { return m_maxAnswers; }
            set
            {
                if (m_maxAnswers != value)
                {
                    m_maxAnswers = value;
                    SetStateModified();
                }
            }
        }

        public bool HasOpenEnd
        {
            get
            {
                return m_hasOpenEnd;
            }
            set
            {
                if (m_hasOpenEnd != value)
                {
                    m_hasOpenEnd = value;
                    SetStateModified();
                }
            }
        }

        public string Mask
        {
            get { return m_mask; }
            set
            {
                // The comparison runs before null is mapped, so setting null over an empty mask
                // still counts as a change and calls SetStateModified; setting null over null does
                // nothing and keeps the field null.
                if (m_mask != value)
                {
                    if (value == null)
                        m_mask = "";
                    else
                        m_mask = value;
                    SetStateModified();
                }
            }
        }

        public int CodeWidth
        {
            get { return m_codeWidth; }
            set
            {
                if (m_codeWidth != value)
                {
                    m_codeWidth = value;
                    SetStateModified();
                }
            }
        }

        public int ChoicesColumnCount
        {
            get { return m_choicesColumnCount; }
            set
            {
                if (m_choicesColumnCount != value)
                {
                    m_choicesColumnCount = value;
                    SetStateModified();
                }
            }
        }

        public bool ChoicesVerticalLayout
        {
            get { return m_choicesVerticalLayout; }
            set
            {
                if (m_choicesVerticalLayout != value)
                {
                    m_choicesVerticalLayout = value;
                    SetStateModified();
                }
            }
        }

        public int EliminateChoicesUpTo
        {
            get { return m_eliminateChoicesUpTo; }
            set
            {
                if (m_eliminateChoicesUpTo != value)
                {
                    m_eliminateChoicesUpTo = value;
                    SetStateModified();
                }
            }
        }

        public string EliminateChoicesAccordingTo
        {
            get { return m_eliminateChoicesAccordingTo; }
            set
            {
                if (m_eliminateChoicesAccordingTo != value)
                {
                    m_eliminateChoicesAccordingTo = value;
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

        public string ElseTo
        {
            get { return m_elseTo; }
            set
            {
                if (m_elseTo != value)
                {
                    m_elseTo = value;
                    SetStateModified();
                }
            }
        }

        public string Condition
        {
            get { return m_condition; }
            set
            {
                if (m_condition != value)
                {
                    m_condition = value;
                    SetStateModified();
                }
            }
        }

        public int ChoiceOrdering
        {
            get { return m_choiceOrdering; }
            set
            {
                if (m_choiceOrdering != value)
                {
                    m_choiceOrdering = value;
                    SetStateModified();
                }
            }
        }

        /// <summary>
        /// Hides the base LastModified, so code holding a QLibItem reference reads the base value
        /// instead; setting it here also marks an Unmodified question Modified.
        /// </summary>
        public DateTime LastModified
        {
            get { return m_lastModified; }
            set
            {
                if (m_lastModified != value)
                {
                    m_lastModified = value;
                    SetStateModified();
                }
            }
        }
        #endregion

        #region -- Navigation properties --
        /// <summary>
        /// The setter swaps the list without state changes and may set null, which ToDataSet checks
        /// for.
        /// </summary>
        public List<QLibQuestionText> QuestionTexts
        {
            get { return m_questionTexts; }
            set { m_questionTexts = value; }
        }

        public QLibChoiceList ChoiceList
        {
            get { return m_choiceList; }
            set
            {
                // Reference comparison, so reassigning the same list object has no effect; any
                // other list or null updates the stored ID and calls SetStateModified.
                if (m_choiceList != value)
                {
                    if (value != null)
                        m_choiceListId = value.ID;
                    else
                        m_choiceListId = -1;
                    m_choiceList = value;
                    SetStateModified();
                }
            }
        }
        #endregion

        #region -- Methods --
        /// <summary>
        /// Get the question text by languageID. Returns null if the question text with languageId is not found.
        /// </summary>
        /// <param name="_langId">The language that the text is written in.</param>
        /// <returns></returns>
        public QLibQuestionText GetTextByLangId(string _langId)
        {
            // Returns the first live text for the language in list order, or null; deleted texts
            // are never matched.
            foreach (QLibQuestionText text in this.QuestionTexts)
            {
                // Case-insensitive, since the LangId getter always lower-cases.
                if (text.State != QLibItemState.Deleted && string.Equals(text.LangId, _langId, StringComparison.OrdinalIgnoreCase))
                    return text;
            }
            return null;
        }
        /// <summary>
        /// Set question text, used for import.
        /// </summary>
        /// <param name="_langId"></param>
        /// <param name="_shortLabel"></param>
        /// <param name="_longLabel"></param>
        /// <param name="_message"></param>
        public void SetQuestionTextsByLanguageId(string _langId, string _shortLabel, string _longLabel, string _message)
        {
            // Updating goes through the label setters, so an existing Unmodified text becomes
            // Modified if any value differs; a new text starts New and takes this question's
            // current ID, which is -1 if the question itself is new.
            QLibQuestionText text = GetTextByLangId(_langId);

            if (text != null)
            {
                text.ShortLabel = _shortLabel;
                text.LongLabel = _longLabel;
                text.Message = _message;
                return;
            }

            text = new QLibQuestionText();
            text.QuestionId = this.ID;
            // Stored through the setter as passed; the LangId getter lower-cases it on read.
            text.LangId = _langId;
            text.ShortLabel = _shortLabel;
            text.LongLabel = _longLabel;
            text.Message = _message;

            QuestionTexts.Add(text);

            
        }

        public override void AcceptChanges()
        {
            base.AcceptChanges();

            // Backwards so RemoveAt does not skip entries; deleted texts leave the list and the
            // rest become Unmodified.
            for (int i = QuestionTexts.Count - 1; i >=0; i--)
            {
                QLibQuestionText text = QuestionTexts[i];
                if (text.State == QLibItemState.Deleted)
                    QuestionTexts.RemoveAt(i);
                else
                    text.AcceptChanges();
            }
            // Commits the attached list with its choices and texts in the same call.
            if (ChoiceList != null)
            {
                ChoiceList.AcceptChanges();
            }
        }
        #endregion

        public override DataSet ToDataSet()
        {
            // Starts with a one-row QLibQuestion table; the attached list object has no column,
            // since CreateTypedDataTable skips it, and appears there only through ChoiceListId.
            DataSet ds = base.ToDataSet();

            // Texts are exported regardless of state, deleted ones included with their State
            // column.
            if (QuestionTexts != null)
            {
                DataTable dt = CreateTypedDataTable(typeof(QLibQuestionText));
                foreach (QLibQuestionText qt in QuestionTexts)
                {
                    dt.Rows.Add(qt.ToDataRow(dt));
                }
                ds.Tables.Add(dt);
            }
            if (ChoiceList != null)
            {
                // The list's DataSet holds QLibChoiceList, QLibChoice and QLibChoiceText tables;
                // their names differ from the two already present, so Merge adds them as new
                // tables.
                DataSet ds_cl = ChoiceList.ToDataSet();
                ds.Merge(ds_cl);
            }

            return ds;
        }
    }
}
