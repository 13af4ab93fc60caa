/*
 * Lists the IVR script names on a Pronto server's Script share, i.e. the .IVR files with the
 * extension removed. One query is cached per pronto id in a static dictionary. Each IVRFilesQuery
 * runs QueryFiles inline or on a new thread. After a successful listing it watches the share and
 * reruns the query on any change. Callers receive the query's QueryResult object itself, so its
 * State, Files and Message can change after it is returned as the query thread updates it.
 */
using System;
using System.Collections.Generic;
using Torrira.Data;
using System.IO;
using System.Threading;

namespace Torrira.Business.Pronto {
    [Serializable]
    public class ProntoIVRScriptFiles : BaseBusinessClass {

        private ProntoIVRScriptFiles() { }

        public static Dictionary<uint, IVRFilesQuery> _filesCache = new Dictionary<uint, IVRFilesQuery>();

        /// <summary>
        /// With async true, the first call for an id usually returns a result still in Initializing
        /// or Seeking, and later calls see it move on. With async false the query runs before
        /// returning, so the result is Completed or Error.
        /// </summary>
        public static IVRFilesQuery.QueryResult GetIVRFiles(uint _prontoId, bool async = true) {
            if (_filesCache.ContainsKey(_prontoId)) {
                IVRFilesQuery.QueryResult lastResult = _filesCache[_prontoId].Result;
                if (lastResult.state == IVRFilesQueryState.Error) {
                    // An errored entry is replaced by a fresh query, but the old error result is
                    // still returned this once. The retry is seen on the next call.
                    _filesCache[_prontoId] = new IVRFilesQuery(_prontoId, async);
                }
                return lastResult;
            } else {
                IVRFilesQuery newCachedResult = new IVRFilesQuery(_prontoId, async);
                _filesCache.Add(_prontoId, newCachedResult);
                return newCachedResult.Result;
            }
        }

        public enum IVRFilesQueryState {
            Initializing = 0,
            Seeking = 1,
            Error = 2,
            Completed = 3
        }


        public class IVRFilesQuery {

            const string IVR_FILE_EXTENSION = ".IVR";

            FileSystemWatcher fileWatcher = null;

            public QueryResult Result {
                get { return result; }
            }
            QueryResult result = new QueryResult();

            uint prontoId = 0;

            public IVRFilesQuery(uint _prontoId, bool async = true) {
                // The id is unsigned, so this only catches 0. The result is set to Error at once
                // and no query runs.
                if (_prontoId <= 0) {
                    result.state = IVRFilesQueryState.Error;
                    result.message = "Invalid Pronto ID";
                    return;
                } else {
                    result.state = IVRFilesQueryState.Initializing;
                    prontoId = _prontoId;
                    if (async) {
                        System.Threading.Thread queryThread = new System.Threading.Thread(new System.Threading.ThreadStart(QueryFiles));
                        queryThread.Start();
                    } else {
                        QueryFiles();
                    }
                }
            }

            private void LaunchQuery() {
                System.Threading.Thread queryThread = new System.Threading.Thread(new System.Threading.ThreadStart(QueryFiles));
                queryThread.Start();
            }

            private void QueryFiles() {
                result.state = IVRFilesQueryState.Seeking;
                DirectoryServer.IVxProntoServer pronto;
                string ipAddress;
                string sharePath;
                DirectoryInfo shareDirInfo;

                List<string> fileNames = new List<string>();
                FileInfo[] files;
                string fileName;
                try {
                    pronto = GetWorkingDirectoryServer().GetProntoServer(prontoId);
                    // The parsed number is discarded. A server name that is not "ProntoServer"
                    // followed by digits makes int.Parse throw, which sends the query to Error.
                    int.Parse(pronto.Name.Replace("ProntoServer", ""));
                    ipAddress = pronto.GetPagePropertyValue(10003u, "System.ComputerName", "");

                    sharePath = @"\\" + ipAddress + @"\Script\";
                    shareDirInfo = new DirectoryInfo(sharePath);

                    files = shareDirInfo.GetFiles("*" + IVR_FILE_EXTENSION);
                    foreach (FileInfo fileInfo in files) {
                        // Removes ".IVR" from the name, e.g. Main.IVR becomes Main.
                        fileName = fileInfo.Name.Replace(IVR_FILE_EXTENSION, "");
                        fileNames.Add(fileName);
                    }
                    // The list is stored before the state becomes Completed, so a reader that sees
                    // Completed also sees the files.
                    result.files = fileNames;
                    result.state = IVRFilesQueryState.Completed;
                    // The watcher is created only after a successful listing, and each rerun
                    // replaces it with a new one.
                    fileWatcher = new FileSystemWatcher(sharePath);
                    fileWatcher.EnableRaisingEvents = true;
                    fileWatcher.Changed += new FileSystemEventHandler(fileWatcher_Updated);
                    fileWatcher.Created += new FileSystemEventHandler(fileWatcher_Updated);
                    fileWatcher.Deleted += new FileSystemEventHandler(fileWatcher_Updated);
                    fileWatcher.Renamed += new RenamedEventHandler(fileWatcher_Updated);
                } catch (Exception e) {
                    result.message = e.Message;
                    result.state = IVRFilesQueryState.Error;
                }
            }

            private void fileWatcher_Updated(object sender, FileSystemEventArgs e) {
                // A change that arrives while a query is running is ignored. Otherwise the current
                // watcher is switched off, the state goes back to Initializing and the query
                // reruns on a new thread, which sets up a new watcher.
                if (result.state == IVRFilesQueryState.Completed || result.state == IVRFilesQueryState.Error) {
                    fileWatcher.EnableRaisingEvents = false;
                    result.state = IVRFilesQueryState.Initializing;
                    LaunchQuery();
                }
            }

            public class QueryResult {
                /// <summary>
                /// Written only by the owning query. Files stays null until a listing completes,
                /// and Message holds the last exception text.
                /// </summary>
                internal IVRFilesQueryState state = IVRFilesQueryState.Initializing;
                internal List<string> files = null;
                internal string message;
                public IVRFilesQueryState State {
                    get { return state; }
                }
                public List<string> Files {
                    get { return files; }
                }
                public string Message {
                    get { return message; }
                }
            }

        }

    }
}
