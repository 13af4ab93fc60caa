/*
 * Edits a choice list in a grid bound to the one-table `dsChoices`, keeping the grid rows and the
 * `QLibChoiceList` model in step. `LoadQLibItem` resets state, keeps the list and has `FillGrid`
 * copy its choices into rows for one language. The add and remove buttons change the table and the
 * model together. `SaveChanges` copies grid values back into the model by Id. `highestId` and
 * `nextPosition` are shared by all these methods: the first hands out new ids, the second counts
 * the shown rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Torrira.QLib.DataModel;
using Torrira.WebService.DataManager.Client.QLib;
using Torrira.WebService.DataManager.Client.Properties;

namespace Torrira.WebService.DataManager.Client.QuestionnaireLibrary
{
    public partial class ChoicesCtrl : QLibBaseControl
    {
        /// <summary>
        /// Stays null until an item is loaded or until the first add or save creates an empty list.
        /// </summary>
        private QLibChoiceList m_choiceList;
        /// <summary>
        /// Largest choice ID seen so far; only `Clear` resets it, so a refill in `FillGrid` can
        /// raise it but never lower it.
        /// </summary>
        private int highestId = 0;
        /// <summary>
        /// One-based count of shown rows; after three choices are filled it is 3, and the next
        /// added row shows number 4.
        /// </summary>
        private int nextPosition = 0;

        public ChoicesCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// the number of choices
        /// </summary>
        public int NumberOfChoices
        {
            get { return ultraGrid_Choices.Rows.Count; }
        }

        /// <summary>
        /// the position number of the next choice to be added to table
        /// </summary>
        public int NextPosition
        {
            get { return nextPosition; }
        }

        /// <summary>
        ///	show answer descriptions
        /// </summary>
        public void ShowCustomFields()
        {
            panel_Description.Visible = true;
        }

        /// <summary>
        /// fill the grid with items from the current item
        /// </summary>
        private void FillGrid(string _langId)
        {
            // Clearing first keeps a refill, such as on a language change, from duplicating rows.
            dsChoices.Tables[0].Rows.Clear();

            List<QLibChoice> choices = m_choiceList.Choices;

            nextPosition = 0;

            for (int i=0; i < choices.Count; i++)
            {
                QLibChoice choice = choices[i];
                // Removed choices are skipped, so numbering stays dense: states ok, Removed, ok
                // give row numbers 1 and 2.
                if (choice.State == QLibItemState.Removed)
                    continue;
                string label = choice.GetText(_langId);
                // Values must follow the table's column order, where Exclusive comes before Fixed
                // and Id is last.
                dsChoices.Tables[0].Rows.Add(
                    new object[] {++nextPosition, choice.Code, label, 
                                  choice.IsOpenEnd, choice.IsDefault, 
                                  choice.IsInvisible, choice.IsNotAvailable,
                                  choice.IsExclusive, choice.IsFixed,
                                  choice.ID});
                if (choice.ID > highestId)
                    highestId = choice.ID;
            }
            ultraGrid_Choices.DataSource = dsChoices;
            ultraGrid_Choices.DataBind();
        }

        private void toolStripButton_AddChoice_Click(object sender, EventArgs e)
        {
            if (m_choiceList == null)
                m_choiceList = new QLibChoiceList();

            // With loaded ids 3 and 7, the new choice gets id 8. The new choice's Position takes
            // the count before the add, while the row shows the count after it; `SaveChanges`
            // later renumbers positions from 1.
            QLibChoice newChoice = m_choiceList.AddChoice();
            newChoice.ID = ++highestId;
            newChoice.Position = nextPosition;
            dsChoices.Tables[0].Rows.Add (
                new object[] {++nextPosition, "", "Not Set", false, false, false, false, false, false, newChoice.ID});
        }

        private void toolStripButton_RemoveChoice_Click(object sender, EventArgs e)
        {
            if (m_choiceList == null)
                return;

            // Only the first activated row is removed, found in the table by its primary key
            // `Column_Id`. With no active row nothing is removed, but renumbering still runs.
            foreach (UltraGridRow row in ultraGrid_Choices.Rows)
            {
                if (row.Activated == true)
                {
                    
                    int id = (int)row.Cells["Column_Id"].Value;
                    DataTable table = dsChoices.Tables[0];
                    table.Rows.Remove(table.Rows.Find(id));
                    m_choiceList.RemoveChoice(id);
                    break;
                }
            }

            // Renumbering pairs the grid's rows, by index, with the model's non-removed choices in
            // list order. It assumes the two match one to one.
            nextPosition = 0;
            foreach (QLibChoice choice in m_choiceList.Choices)
            {
                if (choice.State != QLibItemState.Removed)
                {
                    ultraGrid_Choices.Rows[nextPosition].Cells["Column_Number"].Value = ++nextPosition;
                    choice.Position = nextPosition;
                }
            }
        }

        /// <summary>
        /// One switch enables or disables the toolbar, the grid and the description box together.
        /// </summary>
        public override bool EditMode
        {
            get
            {
                return base.EditMode;
            }
            set
            {
                base.EditMode = value;
                toolStrip_Choices.Enabled = value;
                ultraGrid_Choices.Enabled = value;
                textBox_Description.Enabled = value;
            }
        }

        /// <summary>
        /// Resets every piece of shared state, so ids restart from 1 if choices are added with
        /// nothing loaded.
        /// </summary>
        public override void Clear()
        {
            m_choiceList = null;
            highestId = 0;
            nextPosition = 0;

            dsChoices.Tables[0].Rows.Clear();

            textBox_Description.Text = "";

            ultraGrid_Choices.DataSource = dsChoices;
            ultraGrid_Choices.DataBind();
        }

        public override void LoadQLibItem(QLibItem _item, string _langId)
        {
            // `Clear` runs first so `highestId` is computed from this list alone. The cast throws
            // if the item is not a `QLibChoiceList`.
            Clear();
            m_choiceList = (QLibChoiceList)_item;

            FillGrid(_langId);

            textBox_Description.Text = _item.Description;
        }

        public override QLibItem SaveChanges(string _langId)
        {
            if (m_choiceList == null)
                m_choiceList = new QLibChoiceList();

            m_choiceList.Description = textBox_Description.Text;

            // Indexes 9 and 2 are `Column_Id` and `Column_Label` in the band's column order.
            UltraGridColumn idColumn = ultraGrid_Choices.DisplayLayout.Bands[0].Columns[9];
            UltraGridColumn labelColumn = ultraGrid_Choices.DisplayLayout.Bands[0].Columns[2];

            nextPosition = 0;

            foreach (UltraGridRow row in ultraGrid_Choices.Rows)
            {
                // A row whose Id is not in the model is skipped. Positions are renumbered from 1
                // in the grid's current row order.
                QLibChoice choice = m_choiceList.GetChoice((int)row.GetCellValue(idColumn));
                if (choice != null)
                {
                    
                    choice.Position = ++nextPosition;
                    choice.Code = row.Cells["Column_Code"].Value.ToString();
                    // The casts need non-null flag cells; rows added by the button start with
                    // every flag false.
                    choice.IsOpenEnd = (bool)row.Cells["Column_isOpenEnd"].Value;
                    choice.IsDefault = (bool)row.Cells["Column_isDefault"].Value;
                    choice.IsInvisible = (bool)row.Cells["Column_isInvisible"].Value;
                    choice.IsNotAvailable = (bool)row.Cells["Column_isNotAvailable"].Value;
                    choice.IsExclusive = (bool)row.Cells["Column_isExclusive"].Value;
                    choice.IsFixed = (bool)row.Cells["Column_isFixed"].Value;

                    string label = row.GetCellValue(labelColumn).ToString();
                    // The label is stored only under the given language, so other languages keep
                    // their texts.
                    choice.SetChoiceTextByLanguageId (_langId, label);
                }
            }


            return m_choiceList;
        }


        public override void LanguageChanged(string _oldLangId, string _newLangId)
        {
            // Saving under the old language must come before the refill, because `FillGrid`
            // overwrites every row with the new language's texts and unsaved edits would be lost.
            SaveChanges(_oldLangId);
            FillGrid(_newLangId);
        }

        private void ultraGrid_Choices_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // The first three tooltips are literal, while the six flag columns get localized
            // strings; indexes follow the band's column order.
            UltraGridBand band = ultraGrid_Choices.DisplayLayout.Bands[0];

            band.Columns[0].Header.ToolTipText ="#";
            band.Columns[1].Header.ToolTipText = "Code";
            band.Columns[2].Header.ToolTipText = "Label";
            band.Columns[3].Header.ToolTipText = ResourceProvider.GetString ("QLib_HasOpenEnd");
            band.Columns[4].Header.ToolTipText = ResourceProvider.GetString ("QLib_Default");
            band.Columns[5].Header.ToolTipText =ResourceProvider.GetString ("QLib_Invisible");
            band.Columns[6].Header.ToolTipText = ResourceProvider.GetString ("QLib_NotAvailable");
            band.Columns[7].Header.ToolTipText = ResourceProvider.GetString ("QLib_Exclusive");
            band.Columns[8].Header.ToolTipText = ResourceProvider.GetString ("QLib_Fixed");
        }



        private void ultraGrid_Choices_KeyDown(object sender, KeyEventArgs e)
        {
            // Up or Down moves the active row to its sibling and keeps the same column's cell
            // active. On the first or last row, nothing happens.
            if (e.KeyValue == (int)Keys.Up  ||  e.KeyValue == (int)Keys.Down)
            {
                UltraGridRow activeRow = ultraGrid_Choices.ActiveRow;
                if (activeRow != null)
                {
                    UltraGridRow newRow = null;
                    switch (e.KeyValue)
                    {
                        // 38 and 40 are the values of `Keys.Up` and `Keys.Down`.
                        case 38 :
                            if (activeRow.HasPrevSibling())
                            {
                                newRow = activeRow.GetSibling(SiblingRow.Previous);
                            }
                            break;
                        case 40 :
                            if (activeRow.HasNextSibling())
                            {
                                newRow = activeRow.GetSibling(SiblingRow.Next);
                            }
                            break;
                    }
                    if (newRow != null) 
                    {
                        UltraGridColumn column = ultraGrid_Choices.ActiveCell == null ? null : ultraGrid_Choices.ActiveCell.Column;
                        newRow.Activate();
                        if (column != null)
                            newRow.Cells[column].Activate();
                        // Commits the pending cell edit to the bound table after the move.
                        ultraGrid_Choices.PerformAction(UltraGridAction.Update);
                    }
                }
            }
        }
    }
}
