/*
 * Shows a modal, topmost list of directory items taken from the first table of a DataSet. Execute
 * builds the dialog, sets its title and fills the list through LoadItems, then blocks in
 * ShowDialog until it closes. Each row becomes one list entry with ID, Name and, when that column
 * exists, Path, plus an icon chosen from its Status.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Torrira.QLib.DataModel;

namespace Torrira.WebService.DataManager.Client
{
    public partial class DirectoryItemListResultDialog : Form
    {

       
        /// <summary>
        /// Load directory items in the result list
        /// </summary>
        protected void LoadItems(DataSet _directoryitems)
        {
            // Clearing first removes the placeholder item that InitializeComponent loads from
            // resources, so only dataset rows are shown.
            listViewFileList.Items.Clear();
           
            //Populate rows
            foreach (DataRow itemDataRow in _directoryitems.Tables[0].Rows)
            {
                ListViewItem listItem = listViewFileList.Items.Add(itemDataRow["ID"].ToString());
              
                listItem.SubItems.Add(itemDataRow["Name"].ToString());
           
                // Path is optional; when the table lacks that column the third list column stays
                // blank instead of the lookup throwing.
                if (itemDataRow.Table.Columns.IndexOf("Path") >= 0)
                {
                    listItem.SubItems.Add(itemDataRow["Path"].ToString());
                }
               

                // Status must hold a boxed int; a DBNull or another numeric type makes this cast
                // throw.
                switch ((int)itemDataRow["Status"])
                {
                    case (int)QLibItemStatus.Wip:
                       
                        // Indexes 0 to 2 point into imageList1, keyed stop, pause and play in
                        // InitializeComponent.
                        listItem.ImageIndex = 0;
                        break;
                                              
                    case (int)QLibItemStatus.Test:                        
                        listItem.ImageIndex = 1;
                        break;

                    case (int)QLibItemStatus.Approved:
                        
                        listItem.ImageIndex = 2;
                        break;

                    // None, and any status not listed, keeps the default image index, so the row
                    // shows no icon.
                    case (int)QLibItemStatus.None:
                        break;
                }
            }
        }

       

        public DirectoryItemListResultDialog()
            : base()
        {
            // This must run before LoadItems, which fills listViewFileList.
            InitializeComponent();
        }

        /// <summary>
        /// Display a result dialog for a directory item list
        /// </summary>
        /// <param name="_directoryitems">Directory items to list</param>
        /// <param name="_title">Dialog title</param>
        public static void Execute(DataSet _directoryitems, string _title)
        {
            DirectoryItemListResultDialog dialog = new DirectoryItemListResultDialog();
            dialog.Text = _title;
            dialog.LoadItems(_directoryitems);
            dialog.ShowDialog();
        }
    }
}
