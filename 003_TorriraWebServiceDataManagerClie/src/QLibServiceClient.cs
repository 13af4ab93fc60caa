using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.Globalization;

using Vx_Common;
using Torrira.Common.Collections;
using Torrira.WebService.DataManager.Client.QLib;
using Torrira.QLib.DataModel;

namespace Torrira.WebService.DataManager.Client
{
    /// <summary>
    /// Questionnaire Library (QLib) interaction class
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class QLibServiceClient : IQLibServiceClient
    {
        /// <summary>
        /// Display the questionnaire library editor interface.
        /// </summary>
        /// <param name="_workingDirectory">Current working directory</param>
        /// <param name="_language">Language code</param>
        /// <param name="_ownerWndHandle">Owner handle (to be used as a windows owner)</param>        
        public void ManageQuestionnaireLibrairy(string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, int _ownerWndHandle)
        {
            // set the windows interface language according to the provided value.
            ResourceProvider.CurrentCulture = new CultureInfo(_language);
            // Culture is set on the calling thread before any dialog is built, so the editor's
            // resources load in the requested language. An unknown language code makes the
            // CultureInfo constructor throw here.
            Thread.CurrentThread.CurrentUICulture = ResourceProvider.CurrentCulture;

            // The server address, user name, password and context come from the application
            // settings; the matching method arguments are not read.
            Properties.Settings propSettings = Torrira.WebService.DataManager.Client.Properties.Settings.Default;
            Torrira.Common.Logging.VxLogger.Instance.LogDebug(String.Format("propSettings.ServerAddress: [{0}]", propSettings.ServerAddress));

            // Only the working directory and owner window handle are taken from the caller.
            QLibManager.DisplayEditor(new QLibManager.QLibConnectionSettings(propSettings.ServerAddress, propSettings.UserName, propSettings.Password, propSettings.Context, _workingDirectory, _ownerWndHandle));
        }

        /// <summary>
        /// Select an item from the questionnaire library.
        /// </summary>       
        /// <param name="_itemType">Item type - see QLibItemType</param>
        /// <param name="_workingDirectory">Current working directory</param>
        /// <param name="_language">Language code</param>
        /// <param name="_ownerWndHandle">Owner handle (to be used as a windows owner)</param>        
        /// <returns>IVoxDataSet describing the item</returns>
        public IVoxDataSet SelectItemFromLibrary(int _itemType, string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, int _ownerWndHandle)
        {
            // set the windows interface language according to the provided value.
            ResourceProvider.CurrentCulture = new CultureInfo(_language);
            Thread.CurrentThread.CurrentUICulture = ResourceProvider.CurrentCulture;

            Properties.Settings propSettings = Torrira.WebService.DataManager.Client.Properties.Settings.Default;

            Torrira.Common.Logging.VxLogger.Instance.LogDebug(String.Format("propSettings.ServerAddress: [{0}]", propSettings.ServerAddress));
            
            // A null result means no item was selected, and the method then returns null to the
            // caller.
            DataSet itemDataSet = QLibManager.DisplaySelection(
                new QLibManager.QLibConnectionSettings(propSettings.ServerAddress, propSettings.UserName, propSettings.Password, propSettings.Context, _workingDirectory, _ownerWndHandle), _itemType);

            //If an item has been selected return it

            if (itemDataSet != null)
            {
                // The raw DataSet is wrapped so it can be returned through the IVoxDataSet
                // interface.
                return new VoxDataSet(itemDataSet);
            }

            return null;
        }
        /// <summary>
        /// Add an item to the questionnaire library.
        /// </summary>        
        /// <param name="_itemDef">Item definition</param>
        /// <param name="_workingDirectory">Current working directory</param>
        /// <param name="_language">Language code</param>
        /// <param name="_ownerWndHandle">Owner handle (to be used as a windows owner)</param>           
        public void AddItem(IVoxDataSet _itemDef, string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, int _ownerWndHandle)
        {
            // set the windows interface language according to the provided value.
            ResourceProvider.CurrentCulture = new CultureInfo(_language);
            Thread.CurrentThread.CurrentUICulture = ResourceProvider.CurrentCulture;

            Properties.Settings propSettings = Torrira.WebService.DataManager.Client.Properties.Settings.Default;
            DataManager.Client.QuestionnaireLibraryManager.QuestionnaireLibraryService libraryManagerProxy = new DataManager.Client.QuestionnaireLibraryManager.QuestionnaireLibraryService();
            // A cookie container is set before login so the session returned by LoginEx is sent
            // with the later UpdateItem, UpdateItemParent and Logout calls.
            libraryManagerProxy.CookieContainer = new System.Net.CookieContainer();
            libraryManagerProxy.Url = propSettings.ServerAddress + "/QuestionnaireLibraryService.asmx";

            Torrira.Common.Logging.VxLogger.Instance.LogDebug(String.Format("libraryManagerProxy.Url: [{0}]", libraryManagerProxy.Url));

            libraryManagerProxy.Initialize();
            // The stored password is passed through VxNetString.Util.Method_3 before it is sent.
            libraryManagerProxy.LoginEx(propSettings.UserName, VxNetString.Util.Method_3(propSettings.Password), propSettings.Context);
        
            // The item definition must be a VoxDataSet; any other IVoxDataSet implementation makes
            // the cast yield null.
            List<Torrira.QLib.DataModel.QLibItem> itemList = QLibItemFactory.Instance.QLibItemsFromDataSet((_itemDef as VoxDataSet).DataSet);
            QLibItem itemToAdd = null;
            // Exactly one item must come out of the dataset, so both an empty dataset and one
            // holding several items throw here.
            if (itemList.Count == 1) itemToAdd = itemList[0];
            else throw new Exception("Unable to convert dataset to any Questionnaire library item");

            //Select a directory where to place the new item
            int folderId = QLibManager.DisplayFolderSelection(new QLibManager.QLibConnectionSettings(propSettings.ServerAddress, propSettings.UserName, propSettings.Password, propSettings.Context, _workingDirectory, _ownerWndHandle)
                , (int) itemToAdd.GetQItemType());
            
            // A folder id of -1 means no folder was chosen, and nothing is written to the server.
            if (folderId != -1)
      
            {
                //Add item to database
                DataSet responseDataSet = libraryManagerProxy.UpdateItem((_itemDef as VoxDataSet).DataSet);
                List<QLibItem> responseItems = QLibItemFactory.Instance.QLibItemsFromDataSet(responseDataSet);
                if (responseItems.Count == 1)
                {
                    QLibItem responseItem = responseItems[0];
                    libraryManagerProxy.UpdateItemParent(responseItem.UniqueKey, folderId);
                    // The server may save the item under a different name, so the user is warned
                    // when the returned name differs from the requested one.
                    if (itemToAdd.Name != responseItem.Name) QLibManager.DisplayItemRenamedWarning(itemToAdd.Name, responseItem.Name);
                }
            }
            // Logout is skipped when any earlier call throws.
            libraryManagerProxy.Logout();
        }
       
        /// <summary>
        /// Create a new item dataset for a specified item type.
        /// </summary>
        /// <param name="_itemType">Item type - see QLibItemType</param>
        public IVoxDataSet CreateItemDataSet(int _itemType)
        {
            // The tables are created empty, each with the schema of its typed item class.
            DataSet dataSet = new DataSet();
            QLibItemType itemType = (QLibItemType)_itemType;

            // Tables are added parent first, for example Question, then text, choice list, choice
            // and choice text. An unlisted item type returns a dataset with no tables.
            switch (itemType)
            {
                case QLibItemType.Question:
                    dataSet.Tables.AddRange(new DataTable[]{ QLibItem.CreateTypedDataTable(typeof(QLibQuestion)), 
                                                                 QLibItem.CreateTypedDataTable(typeof(QLibQuestionText)),
                                                                 QLibItem.CreateTypedDataTable(typeof(QLibChoiceList)),
                                                                 QLibItem.CreateTypedDataTable(typeof(QLibChoice)),
                                                                 QLibItem.CreateTypedDataTable(typeof(QLibChoiceText))});
                    break;
                case QLibItemType.ChoiceList:
                    dataSet.Tables.AddRange(new DataTable[]{ QLibItem.CreateTypedDataTable(typeof(QLibChoiceList)),
                                                                 QLibItem.CreateTypedDataTable(typeof(QLibChoice)),
                                                                 QLibItem.CreateTypedDataTable(typeof(QLibChoiceText))});
                    break;
                case QLibItemType.JavaScriptFile:
                    dataSet.Tables.Add(QLibItem.CreateTypedDataTable(typeof(QLibJavascriptFile)));
                    break;
                case QLibItemType.IncludeFile:
                    dataSet.Tables.Add(QLibItem.CreateTypedDataTable(typeof(QLibIncludeFile)));
                   break;
            }

            return new VoxDataSet(dataSet);
        }
    }
}
