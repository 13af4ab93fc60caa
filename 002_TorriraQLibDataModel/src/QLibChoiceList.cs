/*
 * Holds a named list of choices and manages them as a unit: adding, soft-deleting, looking up,
 * committing and exporting. Removal only marks a choice Deleted; GetChoice then skips it, and
 * AcceptChanges physically drops deleted choices and choice texts while resetting every survivor
 * to Unmodified. ToDataSet writes the list, its choices and their texts as three tables named
 * after their types, which QLibItemFactory reads back.
 */
using System.Collections.Generic;
using System.Data;

namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Choice list
    /// </summary>
    public class QLibChoiceList : QLibItem
    {
        #region -- Fields --
        // Navigation property
        private List<QLibChoice> m_choices = new List<QLibChoice>();
        #endregion

        #region -- Constructor(s) --
        public QLibChoiceList()
            : base(-1)
        {
        }

        public QLibChoiceList(int _id, string _name)
            : base(_id)
        {
            this.Name = _name;
        }

        public QLibChoiceList(int _id, string _name, List<QLibChoice> _choices)
            : this(_id, _name)
        {
            // Stores the caller's list object itself as the choices collection.
            m_choices = _choices;
        }
        #endregion

        #region -- Properties --
        public List<QLibChoice> Choices
        {
            get { return m_choices; }
            set { m_choices = value; }
        }
        #endregion

        #region -- Methods (General collection) --
        /// <summary>
        /// The new choice gets this list's ID; because the choice is New, setting ChoiceListId does
        /// not change its state.
        /// </summary>
        public QLibChoice AddChoice()
        {
            QLibChoice choice = new QLibChoice();
            choice.ChoiceListId = this.ID;
            m_choices.Add(choice);
            return choice;
        }

        public void RemoveChoice(int _id)
        {
            this.RemoveChoice(this.GetChoice(_id));
        }

        public void RemoveChoice(QLibChoice _choice)
        {
            if (_choice != null)
                _choice.Delete();
        }

        /// <summary>
        /// Returns null when no live choice has the ID, in which case RemoveChoice(int) does
        /// nothing.
        /// </summary>
        public QLibChoice GetChoice(int _id)
        {
            foreach (QLibChoice choice in Choices)
            {
                if (choice.State != QLibItemState.Deleted && choice.ID == _id)
                    return choice;
            }
            return null;
        }

        public override void AcceptChanges()
        {
            base.AcceptChanges();

            // Walks backwards so RemoveAt does not shift entries not yet visited; each choice's
            // texts are pruned before the choice itself is considered.
            for (int i = Choices.Count - 1; i >= 0; i--)
            {
                QLibChoice choice = Choices[i];
                for (int j = choice.ChoiceTexts.Count - 1; j >= 0; j--)
                {
                    QLibChoiceText choiceText = choice.ChoiceTexts[j];
                    if (choiceText.State == QLibItemState.Deleted)
                        choice.ChoiceTexts.RemoveAt(j);
                    else
                        choiceText.AcceptChanges();
                }

                if (choice.State == QLibItemState.Deleted)
                    Choices.RemoveAt(i);
                else
                    choice.AcceptChanges();
            }
        }
        #endregion

        public override DataSet ToDataSet()
        {
            DataSet ds = base.ToDataSet();

            DataTable dt = CreateTypedDataTable(typeof(QLibChoice));
            DataTable dtT = CreateTypedDataTable(typeof(QLibChoiceText));
            // No state filter here: deleted choices and texts are exported too, and their State
            // column carries the pending deletion.
            foreach (QLibChoice choice in this.Choices)
            {
                dt.Rows.Add(choice.ToDataRow(dt));
                if (choice.ChoiceTexts != null)
                {
                    foreach (QLibChoiceText text in choice.ChoiceTexts)
                        dtT.Rows.Add(text.ToDataRow(dtT));
                }
            }
            ds.Tables.Add(dt);
            ds.Tables.Add(dtT);

            return ds;
        }
    }
}
