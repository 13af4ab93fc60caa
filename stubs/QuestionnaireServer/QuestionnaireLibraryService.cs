// Stand-in of the questionnaire server: QuestionnaireLibraryService.asmx, the library's item tree (QLib/Items.xml) and
// its items, each kept as the DataSet of QLibItem.ToDataSet (QLib/<ItemId>.xml).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Services;
using Torrira.QLib.DataModel;

namespace QuestionnaireServer
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class QuestionnaireLibraryService : SessionService
    {
        private static readonly string s_tree = Path.Combine("QLib", "Items.xml");

        #region Helpers
        /// <summary>The flat tree; made with one top-level row per item type when missing.</summary>
        private static DataSet Tree(Store _store)
        {
            DataSet tree = _store.Load(s_tree, "Item|UniqueItemId:Int32 ItemId:Int32 ItemType:Int16 ParentId:Int32 Name Description");
            DataTable items = tree.Tables[0];
            items.PrimaryKey = new DataColumn[] { items.Columns["UniqueItemId"] };
            if (items.Rows.Count == 0)
            {
                for (short type = 1; type <= 4; type++)
                    items.Rows.Add(_store.NextId(), 0, type, 0, ((QLibItemType)type).ToString(), "");
                _store.Save(tree, s_tree);
            }
            return tree;
        }

        private static DataRow Row(DataTable _items, int _uniqueKey)
        {
            DataRow row = _items.Rows.Find(_uniqueKey);
            if (row == null)
                throw new Exception("Item not found");
            return row;
        }

        /// <summary>A folder or the top-level row of a type.</summary>
        private static DataRow Folder(DataTable _items, int _uniqueKey)
        {
            DataRow folder = Row(_items, _uniqueKey);
            if ((short)folder["ItemType"] != (short)QLibItemType.Folder && (int)folder["ParentId"] != 0)
                throw new Exception("Not a folder");
            return folder;
        }

        /// <summary>The name, followed by " (2)", " (3)"... when another item of the type has it (folders: as given).</summary>
        private static string UniqueName(DataTable _items, short _type, string _name, int _uniqueKey)
        {
            if (string.IsNullOrWhiteSpace(_name))
                throw new Exception("A name is required");
            string name = _name;
            for (int n = 2; _type != (short)QLibItemType.Folder && _items.Select("ItemType=" + _type + " AND UniqueItemId<>" + _uniqueKey + " AND Name='" + name.Replace("'", "''") + "'").Length > 0; n++)
                name = _name + " (" + n + ")";
            return name;
        }

        private static DataSet ReadItem(Store _store, int _itemId, string _table)
        {
            DataSet item = new DataSet();
            string path = _store.PathOf("QLib", _itemId + ".xml");
            if (File.Exists(path))
                item.ReadXml(path);
            if (!item.Tables.Contains(_table))
                throw new Exception("Item not found");
            return item;
        }

        private static DataSet WriteItem(Store _store, QLibItem _item)
        {
            DataSet item = _item.ToDataSet();
            item.WriteXml(_store.PathOf("QLib", _item.ID + ".xml"), XmlWriteMode.WriteSchema);
            return item;
        }

        /// <summary>Gives new items, texts and choices their ids, and their children the ids of their owners.</summary>
        private static void SetIds(Store _store, QLibItem _item)
        {
            if (_item.ID <= 0)
                _item.ID = _store.NextId();
            QLibQuestion question = _item as QLibQuestion;
            if (question != null)
            {
                foreach (QLibQuestionText text in question.QuestionTexts)
                {
                    if (text.ID <= 0)
                        text.ID = _store.NextId();
                    text.QuestionId = question.ID;
                }
                if (question.ChoiceList != null)
                    SetIds(_store, question.ChoiceList);
            }
            QLibChoiceList choiceList = _item as QLibChoiceList;
            if (choiceList != null)
            {
                foreach (QLibChoice choice in choiceList.Choices)
                {
                    if (choice.ID <= 0)
                        choice.ID = _store.NextId();
                    choice.ChoiceListId = choiceList.ID;
                    foreach (QLibChoiceText text in choice.ChoiceTexts)
                    {
                        if (text.ID <= 0)
                            text.ID = _store.NextId();
                        text.ChoiceId = choice.ID;
                    }
                }
            }
        }
        #endregion

        [WebMethod(EnableSession = true)]
        public bool HasQLibPermission(string _action, string _itemType)
        {
            return Store.Run(Session, _store => _store.Permissions.Any(_p => _p == "*" || _p == _action + ":*" || _p == _action + ":" + _itemType));
        }

        [WebMethod(EnableSession = true)]
        public DataSet GetItems()
        {
            return Store.Run(Session, _store => Tree(_store));
        }

        [WebMethod(EnableSession = true)]
        public DataSet GetQuestion(int _itemId)
        {
            return Store.Run(Session, _store => ReadItem(_store, _itemId, "QLibQuestion"));
        }

        [WebMethod(EnableSession = true)]
        public DataSet GetChoiceList(int _itemId)
        {
            return Store.Run(Session, _store => ReadItem(_store, _itemId, "QLibChoiceList"));
        }

        /// <summary>_fileType: 1 a javascript file, 2 an include file.</summary>
        [WebMethod(EnableSession = true)]
        public DataSet GetFile(int _itemId, int _fileType)
        {
            return Store.Run(Session, _store => ReadItem(_store, _itemId, _fileType == (int)QLibFileType.Javascript ? "QLibJavascriptFile" : "QLibIncludeFile"));
        }

        /// <summary>Saves one item; a new one goes under the top-level row of its type. Gives the saved item back.</summary>
        [WebMethod(EnableSession = true)]
        public DataSet UpdateItem(DataSet _item)
        {
            return Store.Run(Session, _store =>
            {
                List<QLibItem> items = QLibItemFactory.Instance.QLibItemsFromDataSet(_item);
                if (items.Count != 1)
                    throw new Exception("One item expected");
                QLibItem item = items[0];
                DataSet tree = Tree(_store);
                DataTable rows = tree.Tables[0];
                short type = (short)item.GetQItemType();
                DataRow row = rows.Rows.Find(item.UniqueKey);
                item.Name = UniqueName(rows, type, item.Name, item.UniqueKey);
                SetIds(_store, item);
                item.AcceptChanges();
                if (row == null)
                {
                    item.UniqueKey = _store.NextId();
                    row = rows.Rows.Add(item.UniqueKey, item.ID, type, rows.Select("ParentId=0 AND ItemType=" + type)[0]["UniqueItemId"]);
                }
                row["Name"] = item.Name;
                row["Description"] = item.Description;
                _store.Save(tree, s_tree);
                return WriteItem(_store, item);
            });
        }

        [WebMethod(EnableSession = true)]
        public void UpdateItemParent(int _uniqueKey, int _parentUniqueKey)
        {
            Store.Run(Session, _store =>
            {
                DataSet tree = Tree(_store);
                DataTable rows = tree.Tables[0];
                DataRow row = Row(rows, _uniqueKey);
                for (DataRow parent = Folder(rows, _parentUniqueKey); parent != null; parent = rows.Rows.Find(parent["ParentId"]))
                {
                    if (parent == row)
                        throw new Exception("A folder cannot move into itself");
                }
                row["ParentId"] = _parentUniqueKey;
                _store.Save(tree, s_tree);
            });
        }

        [WebMethod(EnableSession = true)]
        public void RenameItem(int _uniqueKey, string _name)
        {
            Store.Run(Session, _store =>
            {
                DataSet tree = Tree(_store);
                DataRow row = Row(tree.Tables[0], _uniqueKey);
                row["Name"] = UniqueName(tree.Tables[0], (short)row["ItemType"], _name, _uniqueKey);
                if ((int)row["ItemId"] > 0)
                {
                    DataSet stored = new DataSet();
                    stored.ReadXml(_store.PathOf("QLib", row["ItemId"] + ".xml"));
                    QLibItem item = QLibItemFactory.Instance.QLibItemsFromDataSet(stored)[0];
                    item.Name = (string)row["Name"];
                    item.AcceptChanges();
                    WriteItem(_store, item);
                }
                _store.Save(tree, s_tree);
            });
        }

        /// <summary>Deletes an item or an empty folder.</summary>
        [WebMethod(EnableSession = true)]
        public void DeleteItem(int _uniqueKey)
        {
            Store.Run(Session, _store =>
            {
                DataSet tree = Tree(_store);
                DataRow row = Row(tree.Tables[0], _uniqueKey);
                if ((int)row["ParentId"] == 0 || tree.Tables[0].Select("ParentId=" + _uniqueKey).Length > 0)
                    throw new Exception("Only an item or an empty folder can be deleted");
                File.Delete(_store.PathOf("QLib", row["ItemId"] + ".xml"));
                row.Delete();
                _store.Save(tree, s_tree);
            });
        }

        [WebMethod(EnableSession = true)]
        public int CreateFolder(string _name, int _parentUniqueKey)
        {
            return Store.Run(Session, _store =>
            {
                DataSet tree = Tree(_store);
                Folder(tree.Tables[0], _parentUniqueKey);
                UniqueName(tree.Tables[0], (short)QLibItemType.Folder, _name, 0);
                int folderId = _store.NextId();
                tree.Tables[0].Rows.Add(folderId, 0, (short)QLibItemType.Folder, _parentUniqueKey, _name, "");
                _store.Save(tree, s_tree);
                return folderId;
            });
        }
    }
}
