/*
 * Lets the user pick a questionnaire from a tree and upload the Data text to it as an include file
 * named FileName. LoadData fetches the questionnaire list from the web service and moves the rows
 * with no ParentId into a new table. It then builds the tree recursively, putting sub-groups and
 * then questionnaires under each node. The Select button is enabled only while a questionnaire
 * node is selected. The caller should set FileName and Data before the user presses Select,
 * because the click handler reads both fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace Torrira.WebService.DataManager.Client.QLib
{
    public partial class QuestionnaireTree : QLibBaseWindow
    {
        /// <summary>
        /// Questionnaire Dataset
        /// </summary>
        DataSet m_questionnaireDataSet;

        #region IGESS Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireTree"/> class.
        /// </summary>
        public QuestionnaireTree()
        {
            InitializeComponent();
        }

        #endregion

        #region Webservice

        /// <summary>
        /// Override this property for returning the current Service Type
        /// </summary>
        protected override ServiceType WebServiceType
        {
            get { return ServiceType.Question; }
        }

        #endregion

        #region Logic

        /// <summary>
        /// Empty by default; sent unchanged as the include file's name on upload.
        /// </summary>
        private String m_fileName = "";
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public String FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        /// <summary>
        /// Text payload for the upload; it is encoded and compressed in button_Select_Click, not
        /// stored as bytes.
        /// </summary>
        private String m_data = "";
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public String Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        #endregion

        #region Load

        /// <summary>
        /// Load the data
        /// </summary>
        protected override void LoadData()
        {
            QuestionnaireManager.QuestionnaireManagerService proxy = this.QuestionnaireProxy;

            try
            {
                QuestionnaireManager.MethodResult result;
                m_questionnaireDataSet = proxy.GetQuestionnaireList(out result);

                // If the result is not accepted, the method returns before the tree is cleared, so
                // any previously built tree stays on screen.
                if (!ErrorHandler.HandleWebServiceResult(result)) return;

                #region Fancy
                /* We want a FancyTree!
                 * First of all we have to add some relations to the database
                 * Make a toplevel table because you cannot build a dataset/tree with 2 toplevels
                 * Build a Root/Relation so that it gives a descant Tree from all nodes
                 */
                DataRow[] parentRow = m_questionnaireDataSet.Tables[0].Select("ParentId is null", "");
                // Clone copies the schema only, so dtGroups starts empty but accepts ItemArray
                // rows with the same columns.
                DataTable dtGroups = m_questionnaireDataSet.Tables[0].Clone();
                dtGroups.TableName = "TopLevelGroups";

                // parentRow is an array returned by Select, so removing rows from the table inside
                // this loop does not change what is iterated.
                foreach (DataRow row in parentRow)
                {
                    // The values are copied into the new table first, then the row is removed, so
                    // each top-level row ends up only in TopLevelGroups.
                    dtGroups.Rows.Add(row.ItemArray);
                    m_questionnaireDataSet.Tables[0].Rows.Remove(row);
                }
                m_questionnaireDataSet.Tables.Add(dtGroups);
                // Passing false means no unique or foreign key constraints are created, so a
                // ParentId with no matching Id does not throw.
                m_questionnaireDataSet.Relations.Add("TopGroupGroup", dtGroups.Columns["Id"], m_questionnaireDataSet.Tables[0].Columns["ParentId"], false);

                // create a relation
                m_questionnaireDataSet.Relations.Add("GroupGroup", m_questionnaireDataSet.Tables[0].Columns["Id"], m_questionnaireDataSet.Tables[0].Columns["ParentId"], false);

                // create a second relation
                m_questionnaireDataSet.Relations.Add("QuestionnaireGroup", m_questionnaireDataSet.Tables[0].Columns["Id"], m_questionnaireDataSet.Tables[1].Columns["ParentId"], false);

                // Clearing first keeps a repeated LoadData from adding duplicate top-level nodes.
                ultraTreeGroups.Nodes.Clear();
                foreach (DataRow dr in m_questionnaireDataSet.Tables["TopLevelGroups"].Rows)
                {

                    Infragistics.Win.UltraWinTree.UltraTreeNode newNode = new Infragistics.Win.UltraWinTree.UltraTreeNode(dr["Id"].ToString(), dr["Name"].ToString());

                    // open node
                    newNode.Expanded = true;

                    // Sub-groups are added before questionnaires, so under each group the folders
                    // are listed ahead of the questionnaires.
                    BuildGroupRecursive(newNode);
                    BuildQuestionnaire(newNode);

                    // The node is attached only after its whole subtree is built; an exception
                    // part-way leaves earlier top-level nodes in place.
                    ultraTreeGroups.Nodes.Add(newNode);
                }

                #endregion
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }

        private void BuildGroupRecursive(Infragistics.Win.UltraWinTree.UltraTreeNode _root)
        {
            // The node Key is the row Id as text and is inserted into the filter as a numeric
            // literal, e.g. Key "7" gives "ParentId = 7".
            DataRow[] rows = m_questionnaireDataSet.Tables["Groups"].Select("ParentId = " + _root.Key);

            foreach (DataRow dr in rows)
            {
                Infragistics.Win.UltraWinTree.UltraTreeNode newNode = new Infragistics.Win.UltraWinTree.UltraTreeNode(dr["Id"].ToString(), dr["Name"].ToString());

                newNode.LeftImages.Add(Properties.Resources.QLibFolder);

                BuildGroupRecursive(newNode);
                BuildQuestionnaire(newNode);

                _root.Nodes.Add(newNode);
            }
        }

        private void BuildQuestionnaire(Infragistics.Win.UltraWinTree.UltraTreeNode _root)
        {
            DataRow[] rows = m_questionnaireDataSet.Tables["Questionnaires"].Select("ParentId = " + _root.Key);

            foreach (DataRow dr in rows)
            {
                Infragistics.Win.UltraWinTree.UltraTreeNode newNode = new Infragistics.Win.UltraWinTree.UltraTreeNode(dr["Id"].ToString(), dr["Name"].ToString());

                newNode.LeftImages.Add(Properties.Resources.QLibQuestion);

                // This tag is the only marker that ultraTreeGroups_AfterSelect checks to enable
                // Select, so group nodes can never be published to.
                newNode.Tag = "Question";

                _root.Nodes.Add(newNode);
            }
        }

        #endregion

        #region EventHandlers

        private void button_Select_Click(object sender, EventArgs e)
        {
            if (ultraTreeGroups.SelectedNodes.Count > 0)
            {
                // The key is parsed as the questionnaire Id; Select is enabled only on tagged
                // questionnaire nodes, whose keys come from Id values.
                int qID = int.Parse(ultraTreeGroups.SelectedNodes[0].Key);
                // Characters outside ISO-8859-1 are replaced during encoding, and the resulting
                // bytes are compressed before they are sent.
                byte[] data = Torrira.Common.DataSecurity.Zipper.Compress(Encoding.GetEncoding("ISO-8859-1").GetBytes(this.m_data));
                QuestionnaireManager.MethodResult result = this.QuestionnaireProxy.PublishIncludeFile(qID, this.m_fileName, data);

                if (result.Success)
                {
                    MessageBox.Show(ResourceProvider.GetString("QLib_IncludeFileUploadSuccess"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // The window closes only on success; on failure it stays open with the same
                    // selection so the user can try again.
                    this.Close();
                }
                else
                {
                    MessageBox.Show(ResourceProvider.GetString("QLib_IncludeFileUploadFail") + result.ExceptionMessage, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }

        private void button_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ultraTreeGroups_AfterSelect(object sender, Infragistics.Win.UltraWinTree.SelectEventArgs e)
        {
            // Re-evaluated after each selection change, so the button turns off again when a group
            // node or no node is selected.
            button_Select.Enabled = ultraTreeGroups.SelectedNodes.Count > 0 && "Question".Equals(ultraTreeGroups.SelectedNodes[0].Tag as string);

        }

        #endregion

    }
}
