/*
 * Base user control for panels that load, edit and save one QLibItem in a chosen language. Every
 * member is a virtual no-op or a default, so derived controls override only what they need.
 */
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client.Dialog;
using Torrira.WebService.DataManager.Client.SecurityManager2;
using Torrira.WebService.DataManager.Client.QuestionnaireLibraryManager;
using Torrira.Business.WebService;
using Torrira.Business.Designer;
using Torrira.QLib.DataModel;
using Torrira.WebTools;

namespace Torrira.WebService.DataManager.Client.QLib
{
    public class QLibBaseControl : UserControl
    {
        private bool m_editMode;

        #region Virtual Properties
        public virtual bool EditMode
        {
            get { return m_editMode; }
            set { m_editMode = value; }
        }
        #endregion
        public virtual void LoadQLibItem(QLibItem _item, string _langId)
        {

        }

        /// <summary>
        /// Returns null in the base, so callers get no item back unless a derived control overrides
        /// this.
        /// </summary>
        public virtual QLibItem SaveChanges(string _langId)
        {
            return null;
        }

        public virtual void LanguageChanged(string _oldLangId, string _newLangId)
        {
        }

        public virtual void Clear()
        {
        }

        public virtual bool IsUserInputValid
        {
            get { return true; }
        }        
    }

}
