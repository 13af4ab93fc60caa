// Stand-in of the questionnaire server: QuestionnaireManagerService.asmx, the questionnaire folders and questionnaires with
// their lock and publication, their .que and include files (chunked transfers), error messages and the projects using them.
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Web.Services;

namespace QuestionnaireServer
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class QuestionnaireManagerService : SessionService
    {
        private const string c_list = "Questionnaires.xml";

        #region Helpers
        private static DataSet List(Store _store)
        {
            return _store.Load(c_list, "Groups|Id:Int32 ParentId:Int32 Name",
                "Questionnaires|Id:Int32 ParentId:Int32 Name LastPublicationDate:DateTime LastPublicationByUserName Locked:Boolean LockedBy LastPublicationQUEFile");
        }

        private static DataRow Find(DataTable _table, int _id, string _notFound)
        {
            DataRow[] rows = _table.Select("Id=" + _id);
            if (rows.Length == 0)
                throw new Exception(_notFound);
            return rows[0];
        }

        private static bool LockedByAnotherUser(DataRow _questionnaire, Store _store)
        {
            return !(_questionnaire["LockedBy"] is DBNull) && (string)_questionnaire["LockedBy"] != _store.User;
        }

        /// <summary>The questionnaire, refused when another user holds its lock.</summary>
        private static DataRow Questionnaire(DataSet _list, int _questionnaireId, Store _store)
        {
            DataRow questionnaire = Find(_list.Tables["Questionnaires"], _questionnaireId, "Questionnaire not found");
            if (LockedByAnotherUser(questionnaire, _store))
                throw new Exception("The questionnaire is locked by " + questionnaire["LockedBy"]);
            return questionnaire;
        }

        private static void CheckName(DataTable _table, string _filter, string _name, string _empty, string _used)
        {
            if (string.IsNullOrWhiteSpace(_name))
                throw new Exception(_empty);
            foreach (DataRow row in _table.Select(_filter))
            {
                if (string.Equals((string)row["Name"], _name, StringComparison.OrdinalIgnoreCase))
                    throw new Exception(_used);
            }
        }

        private static string GroupFilter(int _parentGroupId, int _groupId)
        {
            return (_parentGroupId == 0 ? "ParentId IS NULL" : "ParentId=" + _parentGroupId) + " AND Id<>" + _groupId;
        }

        private static string IncludePath(Store _store, int _questionnaireId, string _fileName)
        {
            return _store.PathOf("Questionnaires", _questionnaireId.ToString(), Path.GetFileName(_fileName));
        }

        private static string TransferPath(Store _store, string _name)
        {
            return _store.PathOf("Transfers", Path.GetFileName(_name));
        }

        private static byte[] Zip(byte[] _data, CompressionMode _mode)
        {
            MemoryStream result = new MemoryStream();
            if (_mode == CompressionMode.Compress)
            {
                using (GZipStream zip = new GZipStream(result, CompressionMode.Compress, true))
                    zip.Write(_data, 0, _data.Length);
            }
            else
            {
                using (GZipStream zip = new GZipStream(new MemoryStream(_data), CompressionMode.Decompress))
                    zip.CopyTo(result);
            }
            return result.ToArray();
        }

        /// <summary>Whether the upload of this session is compressed; refused for an unknown transfer.</summary>
        private bool UploadCompressed(Guid _transferId)
        {
            object compressed = Session[_transferId.ToString()];
            if (compressed == null)
                throw new Exception("Unknown transfer " + _transferId);
            return (bool)compressed;
        }

        /// <summary>Takes the received file of an upload out of the transfers, decompressed.</summary>
        private byte[] TakeUpload(Store _store, Guid _transferId, string _serverFileName)
        {
            bool compressed = UploadCompressed(_transferId);
            string path = TransferPath(_store, _serverFileName);
            byte[] data = File.ReadAllBytes(path);
            File.Delete(path);
            Session.Remove(_transferId.ToString());
            return compressed ? Zip(data, CompressionMode.Decompress) : data;
        }

        private Guid StartUpload(bool _useCompression, out MethodResult _result)
        {
            Guid transferId = Guid.NewGuid();
            _result = Store.Call(Session, _store =>
            {
                File.WriteAllBytes(TransferPath(_store, transferId.ToString()), new byte[0]);
                Session[transferId.ToString()] = _useCompression;
            });
            return transferId;
        }

        /// <summary>Ends an upload: cancelled, it is dropped; else its SHA-1 is checked when a hash is given. Gives the server file name.</summary>
        private string EndUpload(Guid _transferId, bool _cancel, string _hash, out MethodResult _result)
        {
            string serverFileName = _transferId.ToString();
            _result = Store.Call(Session, _store =>
            {
                UploadCompressed(_transferId);
                string path = TransferPath(_store, serverFileName);
                if (_cancel || (_hash != null && _hash != Store.Hash(File.ReadAllBytes(path))))
                {
                    File.Delete(path);
                    Session.Remove(serverFileName);
                    if (!_cancel)
                        throw new Exception("Hash check failed: the file received differs from the file sent");
                    serverFileName = "";
                }
            });
            return _result.Success ? serverFileName : "";
        }

        /// <summary>Puts a stored file into the transfers, GZip-compressed when asked; size and hash are those of the bytes to send.</summary>
        private Guid StartDownload(int _questionnaireId, string _fileName, bool _useCompression, out long _fileSize, out string _fileHash, out MethodResult _result)
        {
            Guid transferId = Guid.NewGuid();
            long fileSize = 0;
            string fileHash = "";
            _result = Store.Call(Session, _store =>
            {
                Find(List(_store).Tables["Questionnaires"], _questionnaireId, "Questionnaire not found");
                string path = _fileName == null ? _store.PathOf("Questionnaires", _questionnaireId + ".que") : IncludePath(_store, _questionnaireId, _fileName);
                if (!File.Exists(path))
                    throw new FileNotFoundException("The file is not on the server: " + (_fileName ?? "questionnaire " + _questionnaireId + " was never published"));
                byte[] data = File.ReadAllBytes(path);
                if (_useCompression)
                    data = Zip(data, CompressionMode.Compress);
                File.WriteAllBytes(TransferPath(_store, transferId.ToString()), data);
                fileSize = data.Length;
                fileHash = Store.Hash(data);
            });
            _fileSize = fileSize;
            _fileHash = fileHash;
            return transferId;
        }
        #endregion

        #region Session
        [WebMethod(EnableSession = true)]
        public bool IsUserStillConnected()
        {
            return Session["User"] != null;
        }
        #endregion

        #region Folders and questionnaires
        [WebMethod(EnableSession = true)]
        public DataSet GetQuestionnaireList(out MethodResult _result)
        {
            DataSet list = null;
            _result = Store.Call(Session, _store => list = List(_store));
            return list;
        }

        [WebMethod(EnableSession = true)]
        public int CreateQuestionnaireGroup(int _parentGroupId, string _name, out MethodResult _result)
        {
            int groupId = 0;
            _result = Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                if (_parentGroupId != 0)
                    Find(list.Tables["Groups"], _parentGroupId, "Parent folder not found");
                CheckName(list.Tables["Groups"], GroupFilter(_parentGroupId, 0), _name, "A folder name is required", "The folder already holds a folder of that name");
                groupId = _store.NextId();
                list.Tables["Groups"].Rows.Add(groupId, _parentGroupId == 0 ? (object)DBNull.Value : _parentGroupId, _name);
                _store.Save(list, c_list);
            });
            return groupId;
        }

        [WebMethod(EnableSession = true)]
        public MethodResult RenameQuestionnaireGroup(int _groupId, string _name)
        {
            return Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                DataRow group = Find(list.Tables["Groups"], _groupId, "Folder not found");
                CheckName(list.Tables["Groups"], GroupFilter(group["ParentId"] is DBNull ? 0 : (int)group["ParentId"], _groupId), _name, "A folder name is required", "The folder already holds a folder of that name");
                group["Name"] = _name;
                _store.Save(list, c_list);
            });
        }

        [WebMethod(EnableSession = true)]
        public MethodResult DeleteQuestionnaireGroup(int _groupId)
        {
            return Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                DataRow group = Find(list.Tables["Groups"], _groupId, "Folder not found");
                if (list.Tables["Groups"].Select("ParentId=" + _groupId).Length > 0 || list.Tables["Questionnaires"].Select("ParentId=" + _groupId).Length > 0)
                    throw new Exception("The folder is not empty");
                group.Delete();
                _store.Save(list, c_list);
            });
        }

        [WebMethod(EnableSession = true)]
        public int CreateQuestionnaire(int _groupId, string _name, out MethodResult _result)
        {
            int questionnaireId = 0;
            _result = Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                Find(list.Tables["Groups"], _groupId, "Folder not found");
                CheckName(list.Tables["Questionnaires"], "", _name, "A questionnaire name is required", "A questionnaire of that name already exists");
                questionnaireId = _store.NextId();
                list.Tables["Questionnaires"].Rows.Add(questionnaireId, _groupId, _name, DBNull.Value, DBNull.Value, false);
                _store.Save(list, c_list);
            });
            return questionnaireId;
        }

        /// <summary>A refusal gives a key of the client's string resources (which the client shows as it is when no string has that key).</summary>
        [WebMethod(EnableSession = true)]
        public MethodResult RenameQuestionnaire(int _questionnaireId, string _name)
        {
            return Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                DataRow questionnaire = Find(list.Tables["Questionnaires"], _questionnaireId, "QuestionnaireManager_RenameError");
                if (LockedByAnotherUser(questionnaire, _store))
                    throw new Exception("QuestionnaireManager_QuestionnaireLockedError");
                CheckName(list.Tables["Questionnaires"], "Id<>" + _questionnaireId, _name, "Global_SpecifyNamePrompt", "A questionnaire of that name already exists");
                questionnaire["Name"] = _name;
                _store.Save(list, c_list);
            });
        }

        [WebMethod(EnableSession = true)]
        public MethodResult DeleteQuestionnaire(int _questionnaireId)
        {
            return Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                Questionnaire(list, _questionnaireId, _store).Delete();
                File.Delete(_store.PathOf("Questionnaires", _questionnaireId + ".que"));
                if (Directory.Exists(_store.PathOf("Questionnaires", _questionnaireId.ToString())))
                    Directory.Delete(_store.PathOf("Questionnaires", _questionnaireId.ToString()), true);
                _store.Save(list, c_list);
            });
        }

        [WebMethod(EnableSession = true)]
        public bool QuestionnaireIsLockedByAnotherUser(int _questionnaireId, out MethodResult _result)
        {
            bool locked = false;
            _result = Store.Call(Session, _store => locked = LockedByAnotherUser(Find(List(_store).Tables["Questionnaires"], _questionnaireId, "Questionnaire not found"), _store));
            return locked;
        }

        [WebMethod(EnableSession = true)]
        public MethodResult LockQuestionnaire(int _questionnaireId)
        {
            return Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                DataRow questionnaire = Questionnaire(list, _questionnaireId, _store);
                questionnaire["Locked"] = true;
                questionnaire["LockedBy"] = _store.User;
                _store.Save(list, c_list);
            });
        }

        [WebMethod(EnableSession = true)]
        public MethodResult UnlockQuestionnaire(int _questionnaireId)
        {
            return Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                DataRow questionnaire = Questionnaire(list, _questionnaireId, _store);
                questionnaire["Locked"] = false;
                questionnaire["LockedBy"] = DBNull.Value;
                _store.Save(list, c_list);
            });
        }

        /// <summary>The projects of Projects.xml (ID, Name, Path, Status, QuestionnaireId) that use the questionnaire.</summary>
        [WebMethod(EnableSession = true)]
        public DataSet GetProjectsUsingQuestionnaire(int _questionnaireId, out MethodResult _result)
        {
            DataSet projects = new DataSet("Projects");
            _result = Store.Call(Session, _store =>
            {
                DataTable all = _store.Load("Projects.xml", "Project|ID:Int32 Name Path Status:Int32 QuestionnaireId:Int32").Tables[0];
                DataTable found = all.Clone();
                projects.Tables.Add(found);
                foreach (DataRow row in all.Select("QuestionnaireId=" + _questionnaireId))
                    found.ImportRow(row);
                found.Columns.Remove("QuestionnaireId");
            });
            return projects;
        }
        #endregion

        #region Include files
        [WebMethod(EnableSession = true)]
        public DataSet GetIncludeFileList(int _questionnaireId, out MethodResult _result)
        {
            DataSet files = new DataSet("IncludeFiles");
            _result = Store.Call(Session, _store =>
            {
                Find(List(_store).Tables["Questionnaires"], _questionnaireId, "Questionnaire not found");
                DataTable table = Store.Table("IncludeFile|FileName FileSize:Int64 LastModified:DateTime");
                files.Tables.Add(table);
                foreach (FileInfo file in new FileInfo(IncludePath(_store, _questionnaireId, "-")).Directory.GetFiles())
                    table.Rows.Add(file.Name, file.Length, file.LastWriteTime);
            });
            return files;
        }

        [WebMethod(EnableSession = true)]
        public MethodResult DeleteIncludeFiles(int _questionnaireId, string[] _fileNames)
        {
            return Store.Call(Session, _store =>
            {
                Questionnaire(List(_store), _questionnaireId, _store);
                foreach (string fileName in _fileNames)
                {
                    string path = IncludePath(_store, _questionnaireId, fileName);
                    if (!File.Exists(path))
                        throw new FileNotFoundException("The file is not on the server: " + fileName);
                    File.Delete(path);
                }
            });
        }
        #endregion

        #region Uploads
        [WebMethod(EnableSession = true)]
        public Guid InitializeQueUploadEx(bool _useCompression, bool _isNewQuestionnaire, out MethodResult _result)
        {
            return StartUpload(_useCompression, out _result);
        }

        [WebMethod(EnableSession = true)]
        public Guid InitializeUploadEx(bool _useCompression, out MethodResult _result)
        {
            return StartUpload(_useCompression, out _result);
        }

        [WebMethod(EnableSession = true)]
        public MethodResult UploadFileContent(Guid _transferId, byte[] _chunk)
        {
            return Store.Call(Session, _store =>
            {
                UploadCompressed(_transferId);
                using (FileStream file = new FileStream(TransferPath(_store, _transferId.ToString()), FileMode.Append))
                {
                    if (_chunk != null)
                        file.Write(_chunk, 0, _chunk.Length);
                }
            });
        }

        [WebMethod(EnableSession = true)]
        public string FinalizeUpload(Guid _transferId, bool _cancel, out MethodResult _result)
        {
            return EndUpload(_transferId, _cancel, null, out _result);
        }

        [WebMethod(EnableSession = true)]
        public string FinalizeUploadWithHash(Guid _transferId, bool _cancel, string _hash, out MethodResult _result)
        {
            return EndUpload(_transferId, _cancel, _hash, out _result);
        }

        [WebMethod(EnableSession = true)]
        public MethodResult PublishQUEFile(Guid _transferId, int _questionnaireId, string _fileName)
        {
            return Store.Call(Session, _store =>
            {
                DataSet list = List(_store);
                DataRow questionnaire = Questionnaire(list, _questionnaireId, _store);
                File.WriteAllBytes(_store.PathOf("Questionnaires", _questionnaireId + ".que"), TakeUpload(_store, _transferId, _transferId.ToString()));
                questionnaire["LastPublicationDate"] = DateTime.Now;
                questionnaire["LastPublicationByUserName"] = _store.User;
                questionnaire["LastPublicationQUEFile"] = Path.GetFileName(_fileName);
                _store.Save(list, c_list);
            });
        }

        [WebMethod(EnableSession = true)]
        public MethodResult PublishIncludeFileEx2(Guid _transferId, int _questionnaireId, string _fileName, string _serverFileName)
        {
            return Store.Call(Session, _store =>
            {
                Questionnaire(List(_store), _questionnaireId, _store);
                File.WriteAllBytes(IncludePath(_store, _questionnaireId, _fileName), TakeUpload(_store, _transferId, _serverFileName));
            });
        }

        /// <summary>An include file sent whole, GZip-compressed.</summary>
        [WebMethod(EnableSession = true)]
        public MethodResult PublishIncludeFile(int _questionnaireId, string _fileName, byte[] _data)
        {
            return Store.Call(Session, _store =>
            {
                Questionnaire(List(_store), _questionnaireId, _store);
                File.WriteAllBytes(IncludePath(_store, _questionnaireId, _fileName), Zip(_data, CompressionMode.Decompress));
            });
        }
        #endregion

        #region Downloads
        [WebMethod(EnableSession = true)]
        public Guid DownloadQUEFileEx2(int _questionnaireId, bool _useCompression, out long _fileSize, out string _fileHash, out MethodResult _result)
        {
            return StartDownload(_questionnaireId, null, _useCompression, out _fileSize, out _fileHash, out _result);
        }

        [WebMethod(EnableSession = true)]
        public Guid DownloadIncludeFileEx2(int _questionnaireId, bool _useCompression, string _includeFileName, out long _fileSize, out string _fileHash, out MethodResult _result)
        {
            return StartDownload(_questionnaireId, _includeFileName, _useCompression, out _fileSize, out _fileHash, out _result);
        }

        /// <summary>Up to _length bytes of a download from _offset; fewer at its end.</summary>
        [WebMethod(EnableSession = true)]
        public byte[] DownloadFileContent(Guid _transferId, long _offset, int _length, out MethodResult _result)
        {
            byte[] chunk = null;
            _result = Store.Call(Session, _store =>
            {
                using (FileStream file = File.OpenRead(TransferPath(_store, _transferId.ToString())))
                {
                    file.Position = Math.Min(_offset, file.Length);
                    chunk = new byte[Math.Min(_length, file.Length - file.Position)];
                    file.Read(chunk, 0, chunk.Length);
                }
            });
            return chunk;
        }

        [WebMethod(EnableSession = true)]
        public MethodResult FinalizeDownload(Guid _transferId)
        {
            return Store.Call(Session, _store => File.Delete(TransferPath(_store, _transferId.ToString())));
        }
        #endregion

        #region Error messages
        /// <summary>The messages of questionnaire 0 (the system's), overridden by those of the questionnaire.</summary>
        [WebMethod(EnableSession = true)]
        public DataSet GetErrorMessages(int _questionnaireId, out MethodResult _result)
        {
            DataSet messages = new DataSet("ErrorMessages");
            _result = Store.Call(Session, _store =>
            {
                DataTable table = Store.Table("ErrorMessage|ErrorId Language ErrorText");
                messages.Tables.Add(table);
                table.PrimaryKey = new DataColumn[] { table.Columns["ErrorId"], table.Columns["Language"] };
                foreach (DataRow row in ErrorMessages(_store).Tables[0].Select("QuestionnaireId=0 OR QuestionnaireId=" + _questionnaireId, "QuestionnaireId"))
                {
                    DataRow message = table.Rows.Find(new object[] { row["ErrorId"], row["Language"] }) ?? table.Rows.Add(row["ErrorId"], row["Language"]);
                    message["ErrorText"] = row["ErrorText"];
                }
            });
            return messages;
        }

        /// <summary>Replaces the messages of the questionnaire (0: the system's) with the rows of Tables[0] (ErrorId, Language, ErrorText).</summary>
        [WebMethod(EnableSession = true)]
        public MethodResult UpdateErrorMessages(int _questionnaireId, DataSet _messages)
        {
            return Store.Call(Session, _store =>
            {
                DataSet stored = ErrorMessages(_store);
                foreach (DataRow row in stored.Tables[0].Select("QuestionnaireId=" + _questionnaireId))
                    row.Delete();
                foreach (DataRow row in _messages.Tables[0].Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                        stored.Tables[0].Rows.Add(_questionnaireId, row["ErrorId"], row["Language"], row["ErrorText"]);
                }
                _store.Save(stored, "ErrorMessages.xml");
            });
        }

        private static DataSet ErrorMessages(Store _store)
        {
            return _store.Load("ErrorMessages.xml", "ErrorMessage|QuestionnaireId:Int32 ErrorId Language ErrorText");
        }
        #endregion
    }
}
