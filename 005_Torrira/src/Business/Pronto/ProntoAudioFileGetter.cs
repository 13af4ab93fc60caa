/*
 * Copies a named .wav recording from a Pronto server's Vox share into a local folder. The copy
 * runs on a background thread while the caller polls for up to 45 seconds. CopyLocal resets the
 * shared status, starts CopyFile on a new thread and waits. CopyFile purges old local files,
 * resolves the server's machine name through the working directory server, finds the file by name
 * regardless of case and copies it unless a local copy already exists. Status and the last
 * exception change only through SetStatus, which ignores every thread except the latest one
 * started.
 */
using System;
using System.Collections.Generic;
using Torrira.Data;

namespace Torrira.Business.Pronto
{
    [Serializable]
    public class ProntoAudioFileGetter : BaseBusinessClass
    {
        #region Private members

        /// <summary>
        /// The thread started by the most recent CopyLocal call. SetStatus compares against it so
        /// that a thread left running after a timeout cannot overwrite a later call's status.
        /// </summary>
        private System.Threading.Thread threadExecuter = null;
        private int prontoServerNo = 0;
        private Exception lastException = null;
        /// <summary>
        /// Polled by CopyLocal; PROCESSING means the copy thread has not finished yet.
        /// </summary>
        private ProntoAudioFileStatus threadVal = ProntoAudioFileStatus.PROCESSING;
        /// <summary>
        /// Measured in seconds and added to the start time to get the polling deadline.
        /// </summary>
        private const int timeOutLimiteSec = 45;
        private readonly object statusLock = new object();
        #endregion


        private string fileName = string.Empty;
        private string filePath = string.Empty;


        /// <summary>
        /// Constructs an instance that retreives the file given the File Name and the prontoServer
        /// </summary>
        public ProntoAudioFileGetter(string _fileName, int _prontoServerNo) {
            fileName = _fileName;
            prontoServerNo = _prontoServerNo;

        }
        /// <summary>
        /// Contructs an instance that retreives the file given the File Name 
        /// </summary>
        public ProntoAudioFileGetter(string _fileName) {
            fileName = _fileName;
            // ResolveMainProntoServer returns 1, so this constructor always targets server number
            // 1.
            prontoServerNo = ResolveMainProntoServer();
        }

        public Exception LastException {
            get { return lastException; }
        }

        public string FilePath {
            get { return filePath; }
        }

        private int ResolveMainProntoServer() {
            return 1;
        }

        /// <summary>
        /// The thread check and the writes share statusLock with CopyLocal, so a stale thread is
        /// rejected even while a new call is swapping threadExecuter. A null exception leaves
        /// lastException unchanged, so an earlier error can still be read after a later OK.
        /// </summary>
        private void SetStatus(ProntoAudioFileStatus val, Exception ex) {
            lock (statusLock) {
                if (System.Threading.Thread.CurrentThread != threadExecuter)
                    return;
                if (ex != null)
                    lastException = ex;
                threadVal = val;
            }
        }

        private string copyLocalPath = "";
        public ProntoAudioFileStatus CopyLocal(string _copyLocalTargetPath) {
            // threadExecuter is assigned inside the lock before the thread starts, so the new
            // thread's first SetStatus already sees itself as the current executer.
            lock (statusLock) {
                threadVal = ProntoAudioFileStatus.PROCESSING;
                copyLocalPath = _copyLocalTargetPath;
                threadExecuter = new System.Threading.Thread(CopyFile);
            }
            threadExecuter.IsBackground = true;
            threadExecuter.Name = "threadExecuter:: ProntoAudioFileGetter";
            threadExecuter.Start();

            // This is the deadline, now plus 45 seconds, checked every 100 ms.
            DateTime startTime = DateTime.Now.AddSeconds(timeOutLimiteSec);
            while (threadVal == ProntoAudioFileStatus.PROCESSING) {
                System.Threading.Thread.Sleep(100);
                if (DateTime.Now > startTime) {
                    // On timeout the thread keeps running, but only the thread of the latest call
                    // may update the shared status fields.
                    return ProntoAudioFileStatus.TIMEOUT;
                }
            }
            // Returns OK, NO_PRONTOSERVER, FILENOTFOUND or ERROR, whichever the thread last set.
            return threadVal;
        }

        private void CopyFile() {
            SetStatus(ProntoAudioFileStatus.PROCESSING, null);
            // The target path is read once at thread start, so a later CopyLocal that changes
            // copyLocalPath does not redirect this copy.
            string targetPath = copyLocalPath;

            try {

                System.IO.DirectoryInfo localPath = new System.IO.DirectoryInfo(targetPath);
                if (!localPath.Exists) {
                    localPath.Create();
                }

                //Clean out old files
                System.IO.FileInfo[] files = localPath.GetFiles("*.*");
                // Deletes local files created more than seven days ago. Each delete failure is
                // swallowed, so one locked file does not stop the copy.
                DateTime purgeLimit = DateTime.Now.AddDays(-7);
                foreach (System.IO.FileInfo file in files) {
                    if (file.CreationTime < purgeLimit) {
                        try {
                            file.Delete();
                        } catch {
                        }
                    }

                }


                //Check existance of prontoserver
                var dirsrv = BaseBusinessClass.GetWorkingDirectoryServer();
                if (!dirsrv.IsProntoExist()) {
                    SetStatus(ProntoAudioFileStatus.NO_PRONTOSERVER, null);
                    return;
                }

                // The "System.ComputerName" property, defaulting to empty, supplies the host used
                // in the \\host\Vox\ share path.
                string machineName = dirsrv.GetProntoServer(dirsrv.GetProntoIdFromNo(prontoServerNo)).GetPagePropertyValue(10003u, "System.ComputerName", "");

                //we already know where the pronto Files are
                //look for the file
                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(@"\\" + machineName + @"\Vox\");

                System.IO.FileInfo[] Files = d.GetFiles("*.wav");
                bool FileFound = false;
                foreach (System.IO.FileInfo fi in Files) {
                    // Both names are trimmed and lowercased, so "A.WAV " matches a.wav.
                    if (fileName.Trim().ToLower() == fi.Name.Trim().ToLower()) {
                        FileFound = true;
                        //check if there isn't another file in the target locaiton. if there is, dont copy again
                        System.IO.FileInfo[] localFiles = localPath.GetFiles(fi.Name);
                        // If a local file with the same name exists, the copy is skipped but the
                        // file still counts as found, so the result is OK.
                        if (localFiles.Length > 0)
                            break;

                        fi.CopyTo(targetPath + @"\" + fi.Name, true);
                        break;
                    }
                }
                if (!FileFound) {
                    SetStatus(ProntoAudioFileStatus.FILENOTFOUND, null);
                    return;
                }
            } catch (Exception ex) {
                SetStatus(ProntoAudioFileStatus.ERROR, ex);
                return;
            }

            SetStatus(ProntoAudioFileStatus.OK, null);

        }
    }
}
