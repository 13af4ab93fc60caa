using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Torrira.WebService.DataManager.Client.TransferQueue;
using Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions;
using Torrira.WebService.DataManager.Client.TransferQueue.Presentation;
using Torrira.WebService.Tools.Bindings;
using Torrira.WebService.Tools.Common;
using Xunit;

namespace Torrira.Tests
{
    [Collection("Questionnaire client")]
    public class TransferQueueTests : IClassFixture<QuestionnaireServerFixture>, IDisposable
    {
        private const BindingFlags c_private = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly QuestionnaireServerFixture m_server;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "transfers-" + Guid.NewGuid().ToString("N"));
        private readonly int m_questionnaireId;
        private readonly Delegate m_windows, m_refreshes;

        public TransferQueueTests(QuestionnaireServerFixture _server)
        {
            m_server = _server;
            Directory.CreateDirectory(m_folder);
            // a closed manager window disposed the service that the queue followed: the queue follows
            // the service of now, as in a host started anew
            EventHandler<EventArgs<ConnectionState>> follow = (EventHandler<EventArgs<ConnectionState>>)Delegate.CreateDelegate(
                typeof(EventHandler<EventArgs<ConnectionState>>), FileTransfersManager.Instance, "ClearTransferManagerWhenReconnecting");
            QMService.Instance.ConnectionStatusChanged -= follow;
            QMService.Instance.ConnectionStatusChanged += follow;
            m_windows = Detach(QMService.Instance, "ConnectionStatusChanged");
            m_refreshes = Detach(FileTransfersManager.Instance, "QueUploadCompleted");
            Assert.True(QMService.Connect(m_server.Url, "demo", "demo", "Default", true));
            // no window shows the queue: its items tell of their changes on the calling thread
            NotifyPropertyChanged.Ctx = null;
            FileTransfersManager.Instance.Clear();
            FileTransfersManager.Instance.Start();
            MethodResult result;
            int folder = QMService.Proxy.CreateQuestionnaireGroup(0, "Folder " + Guid.NewGuid(), out result);
            m_questionnaireId = QMService.Proxy.CreateQuestionnaire(folder, "Questionnaire " + Guid.NewGuid(), out result);
            Assert.True(result.Success);
        }

        public void Dispose()
        {
            QMService.Disconnect(false);
            typeof(QMService).GetField("ConnectionStatusChanged", c_private).SetValue(QMService.Instance, m_windows);
            typeof(FileTransfersManager).GetField("QueUploadCompleted", c_private).SetValue(FileTransfersManager.Instance, m_refreshes);
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Takes out of an event, until the test ends, the handlers of windows that earlier tests made on
        /// another thread: on Mono a window answers only on its own thread, which pumps no more.
        /// </summary>
        private static Delegate Detach(object _owner, string _event)
        {
            FieldInfo field = _owner.GetType().GetField(_event, c_private);
            Delegate all = (Delegate)field.GetValue(_owner), kept = all;
            foreach (Delegate handler in all == null ? new Delegate[0] : all.GetInvocationList())
            {
                if (handler.Target is Control && ((Control)handler.Target).InvokeRequired)
                    kept = Delegate.Remove(kept, handler);
            }
            field.SetValue(_owner, kept);
            return all;
        }

        /// <summary>A file of the working folder: random bytes (they don't compress) or text.</summary>
        private string LocalFile(string _name, int _size)
        {
            byte[] content = new byte[_size];
            if (_name.EndsWith(".txt"))
                for (int i = 0; i < _size; i++) content[i] = (byte)('a' + i % 26);
            else
                new Random(_size).NextBytes(content);
            string path = Path.Combine(m_folder, _name);
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>A file of the server's data folder (its folder made).</summary>
        private string Stored(params string[] _parts)
        {
            string path = Path.Combine(m_server.DataFolder, "Default", Path.Combine(_parts));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>Pumps the host's messages until the condition holds (30 s at most).</summary>
        private static void Wait(Func<bool> _done)
        {
            DateTime deadline = DateTime.Now.AddSeconds(30);
            while (!_done() && DateTime.Now < deadline)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Queues the transfers as the manager window does and waits for the last one to end. Their calls
        /// end on the thread pool: Mono's WinForms context posts to the first thread that made a control.
        /// </summary>
        private static void Transfer(params FileTransfer[] _transfers)
        {
            FileTransfer last = _transfers[_transfers.Length - 1];
            Transfer(() => last.Status == TransferState.Completed || last.Status == TransferState.Error || last.Status == TransferState.Cancelled, _transfers);
        }

        /// <summary>Queues the transfers and waits until the condition holds.</summary>
        private static void Transfer(Func<bool> _done, params FileTransfer[] _transfers)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            foreach (FileTransfer transfer in _transfers)
                FileTransfersManager.Instance.Add(transfer);
            Wait(_done);
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Runs the action once the transfer starts publishing.</summary>
        private static void WhenPublishing(FileTransfer _transfer, Action _action)
        {
            _transfer.PropertyChanged += (_sender, _e) =>
            {
                if (_e.PropertyName == "Status" && _transfer.Status == TransferState.Publishing)
                    _action();
            };
        }

        /// <summary>Runs the action as a host does, answering Yes to the message boxes it shows.</summary>
        private static void AnsweringYes(Action _action)
        {
            QuestionnaireServerFixture.RunAsHost(_action, _form =>
            {
                if (QuestionnaireServerFixture.MessageBoxText(_form) == null)
                    return false;
                _form.AcceptButton.PerformClick();
                return true;
            });
        }

        [Fact]
        public void QueAndIncludeFilesGoUpInChunksAndArePublished()
        {
            // a .que is sent compressed, a .txt as it is; both are over one chunk of 2,048,000 bytes
            string queFile = LocalFile("Survey.que", 3000000), includeFile = LocalFile("texts.txt", 2500000);
            bool queUploadCompleted = false;
            EventHandler completed = (_sender, _e) => queUploadCompleted = true;
            FileTransfersManager.Instance.QueUploadCompleted += completed;
            FileTransfer que = new QueFileUpload(m_questionnaireId, "Survey", queFile, true), include = new IncludeFileUpload(m_questionnaireId, "Survey", includeFile);
            Transfer(que, include);
            FileTransfersManager.Instance.QueUploadCompleted -= completed;

            Assert.Equal(TransferState.Completed, que.Status);
            Assert.Equal(TransferState.Completed, include.Status);
            Assert.True(que.UseCompression && que.FileSize > 3000000);
            Assert.True(!include.UseCompression && include.FileSize == 2500000);
            Assert.Equal(File.ReadAllBytes(queFile), File.ReadAllBytes(Stored("Questionnaires", m_questionnaireId + ".que")));
            Assert.Equal(File.ReadAllBytes(includeFile), File.ReadAllBytes(Stored("Questionnaires", m_questionnaireId.ToString(), "texts.txt")));
            // the manager window reloads the list on QueUploadCompleted: it has the publication
            Assert.True(queUploadCompleted);
            MethodResult result;
            System.Data.DataRow published = QMService.Proxy.GetQuestionnaireList(out result).Tables["Questionnaires"].Select("Id=" + m_questionnaireId)[0];
            Assert.Equal("Survey.que", published["LastPublicationQUEFile"]);
            Assert.Equal("demo", published["LastPublicationByUserName"]);
        }

        [Fact]
        public void PublishedFilesComeBackHashCheckedAndEqual()
        {
            string queFile = LocalFile("Survey.que", 3000000), includeFile = LocalFile("texts.txt", 2500000);
            File.Copy(queFile, Stored("Questionnaires", m_questionnaireId + ".que"));
            File.Copy(includeFile, Stored("Questionnaires", m_questionnaireId.ToString(), "texts.txt"));
            string target = Directory.CreateDirectory(Path.Combine(m_folder, "back")).FullName;

            FileTransfer que = new QueFileDownload(m_questionnaireId, "Survey", Path.Combine(target, "Survey.que"));
            FileTransfer include = new IncludeFileDownload(m_questionnaireId, "Survey", Path.Combine(target, "texts.txt"), "texts.txt");
            Transfer(que, include);

            Assert.Equal(TransferState.Completed, que.Status);
            Assert.Equal(TransferState.Completed, include.Status);
            Assert.Equal(File.ReadAllBytes(queFile), File.ReadAllBytes(Path.Combine(target, "Survey.que")));
            Assert.Equal(File.ReadAllBytes(includeFile), File.ReadAllBytes(Path.Combine(target, "texts.txt")));
            Assert.Equal(Path.Combine("..", Path.GetFileName(m_folder), "back"), que.RelativeFolder);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CorruptedTransfersEndInTheHashErrorState(bool _download)
        {
            string queFile = LocalFile("Survey.que", 3000000);
            if (_download)
                File.Copy(queFile, Stored("Questionnaires", m_questionnaireId + ".que"));
            FileTransfer transfer = _download
                ? new QueFileDownload(m_questionnaireId, "Survey", Path.Combine(m_folder, "Back.que"))
                : (FileTransfer)new QueFileUpload(m_questionnaireId, "Survey", queFile);
            // once the first chunk has gone through, the server's copy in transfer changes
            transfer.PropertyChanged += (_sender, _e) =>
            {
                if (_e.PropertyName == "TransferredSize" && transfer.TransferredSize == 2048000)
                    using (FileStream server = File.OpenWrite(Stored("Transfers", transfer.TransferID.ToString())))
                    {
                        server.Position = 2048000;
                        server.Write(new byte[100], 0, 100);
                    }
            };
            Transfer(transfer);

            Assert.Equal(TransferState.Error, transfer.Status);
            if (_download)
            {
                Assert.IsType<HashCheckFailedException>(transfer.LastException);
                Assert.False(File.Exists(Path.Combine(m_folder, "Back.que")));
            }
            else
            {
                // the server checks the hash of the upload and refuses it
                Assert.IsType<TransferFinalizationFailedException>(transfer.LastException);
                Assert.False(File.Exists(Stored("Questionnaires", m_questionnaireId + ".que")));
            }
        }

        [Fact]
        public void PausingOrEmptyingTheQueueWhileAnUploadPublishesStartsNoOtherTransfer()
        {
            // the connection drops and comes back (Stop, then Start) while the first one publishes: the second waits its turn
            FileTransfer first = new IncludeFileUpload(m_questionnaireId, "Survey", LocalFile("a.txt", 1000));
            FileTransfer second = new IncludeFileUpload(m_questionnaireId, "Survey", LocalFile("b.txt", 1000));
            TransferState secondWhilePublishing = TransferState.Error;
            WhenPublishing(first, () =>
            {
                FileTransfersManager.Instance.Stop();
                FileTransfersManager.Instance.Start();
                secondWhilePublishing = second.Status;
            });
            Transfer(first, second);
            Assert.Equal(TransferState.Pending, secondWhilePublishing);
            Assert.Equal(TransferState.Completed, first.Status);
            Assert.Equal(TransferState.Completed, second.Status);

            // the queue is emptied (as on signing in again) while the third one publishes: the fourth is dropped unstarted
            FileTransfer third = new IncludeFileUpload(m_questionnaireId, "Survey", LocalFile("c.txt", 1000));
            FileTransfer fourth = new IncludeFileUpload(m_questionnaireId, "Survey", LocalFile("d.txt", 1000));
            TransferState fourthAtClear = TransferState.Error;
            WhenPublishing(third, () =>
            {
                FileTransfersManager.Instance.Clear();
                fourthAtClear = fourth.Status;
            });
            // the fourth one never starts, so the wait is for the third one's publication to end
            Transfer(() => third.Status == TransferState.Completed, third, fourth);
            Assert.Equal(TransferState.Pending, fourthAtClear);
            Assert.Empty(FileTransfersManager.Instance);
            Assert.Equal(TransferState.Pending, fourth.Status);
        }

        [Fact]
        public void UploadThatFailedOnALockedFileGoesUpWholeWhenStartedAgain()
        {
            string includeFile = LocalFile("texts.txt", 2500000);
            FileTransfer include = new IncludeFileUpload(m_questionnaireId, "Survey", includeFile);
            using (new FileStream(includeFile, FileMode.Open, FileAccess.Read, FileShare.None))
                Transfer(include);
            Assert.Equal(TransferState.Error, include.Status);
            Assert.IsType<FileIOException>(include.LastException);

            // the file free again, the upload started anew sends each chunk once
            FileTransfersManager.Instance.Remove(include);
            include.RestartCancelled();
            Transfer(include);
            Assert.Equal(TransferState.Completed, include.Status);
            Assert.Equal(File.ReadAllBytes(includeFile), File.ReadAllBytes(Stored("Questionnaires", m_questionnaireId.ToString(), "texts.txt")));
        }

        [Fact]
        public void QueOfAQuestionnaireLockedByAnotherUserIsRefused()
        {
            QuestionnaireManagerService guest = new QuestionnaireManagerService { Url = m_server.Url + "/QuestionnaireManagerService.asmx", CookieContainer = new CookieContainer() };
            Assert.True(guest.LoginEx("guest", "guest", "Default"));
            Assert.True(guest.LockQuestionnaire(m_questionnaireId).Success);
            FileTransfer que = new QueFileUpload(m_questionnaireId, "Survey", LocalFile("Survey.que", 1000));
            Transfer(que);

            Assert.Equal(TransferState.Error, que.Status);
            Assert.IsType<QueFileLockedOnServerException>(que.LastException);
            Assert.False(File.Exists(Stored("Questionnaires", m_questionnaireId + ".que")));
        }

        [Fact]
        public void QueuePausesWhenTheConnectionDropsAndResumesWhenItComesBack()
        {
            FileTransfer include = new IncludeFileUpload(m_questionnaireId, "Survey", LocalFile("texts.txt", 1000));
            QMService.Disconnect(false);
            Assert.False(FileTransfersManager.Instance.IsRunning);
            FileTransfersManager.Instance.Add(include);
            Assert.Equal(TransferState.Pending, include.Status);

            // signed in again (as on a "User not authenticated" answer): the queue goes on
            Assert.True(QMService.Instance.ReConnect());
            Wait(() => include.Status == TransferState.Completed);
            Assert.True(FileTransfersManager.Instance.IsRunning);
            Assert.True(File.Exists(Stored("Questionnaires", m_questionnaireId.ToString(), "texts.txt")));
        }

        [Fact]
        public void TransferWindowCancelsRestartsRemovesAndClears()
        {
            FileTransfer first = new IncludeFileUpload(m_questionnaireId, "Survey", LocalFile("a.txt", 1000));
            FileTransfer second = new IncludeFileUpload(m_questionnaireId, "Survey", LocalFile("b.txt", 1000));
            AnsweringYes(() =>
            {
                FilesTransfersForm window = FilesTransfersForm.Instance;
                object control = QuestionnaireServerFixture.Field<object>(window, "fileTransferManagerUserControl1");
                Func<string, ToolStripItem> item = _name => QuestionnaireServerFixture.Field<ToolStripItem>(control, _name);
                Action<int> select = _row => control.GetType().GetMethod("SelectTransfer", c_private).Invoke(control, new object[] { _row });
                // the window is on this thread: the changes are told at once
                NotifyPropertyChanged.Ctx = null;
                window.Show();
                // the queue holds them while it is stopped
                FileTransfersManager.Instance.Stop();
                FileTransfersManager.Instance.Add(first);
                FileTransfersManager.Instance.Add(second);
                select(0);
                Assert.False(item("miRestart").Enabled);
                item("miCancel").PerformClick();
                Assert.Equal(TransferState.Cancelled, first.Status);
                Assert.True(item("miRestart").Enabled);
                item("miRestart").PerformClick();
                Assert.Equal(TransferState.Pending, first.Status);
                select(1);
                item("miRemove").PerformClick();
                Assert.Equal(new[] { first }, FileTransfersManager.Instance);

                // clearing drops the ended transfers (cancelled, completed, in error), not the pending ones
                FileTransfersManager.Instance.Add(second);
                select(0);
                item("miCancel").PerformClick();
                item("btnClearCompleted").PerformClick();
                Assert.Equal(new[] { second }, FileTransfersManager.Instance);
                window.Close();
                Assert.False(window.Visible);
            });
        }

        [Fact]
        public void HostClosesAtOnceWithoutPendingTransfersAndAsksWithThem()
        {
            FieldInfo listeners = typeof(QMService).GetField("ConnectionStatusChanged", c_private);
            object windowsAndQueue = listeners.GetValue(QMService.Instance);
            FileTransfersFormCreator creator = new FileTransfersFormCreator();
            bool canClose = false;
            QuestionnaireServerFixture.RunAsHost(() => canClose = creator.CanCloseDesignEvenIfTransferring());
            Assert.True(canClose);
            Assert.False(QMService.IsConnected);

            // a pending transfer: the host stays open on No; Yes empties the queue and signs out
            Assert.True(QMService.Connect(m_server.Url, "demo", "demo", "Default", true));
            FileTransfersManager.Instance.Stop();
            FileTransfersManager.Instance.Add(new IncludeFileUpload(m_questionnaireId, "Survey", LocalFile("a.txt", 1000)));
            QuestionnaireServerFixture.RunAsHost(() => canClose = creator.CanCloseDesignEvenIfTransferring());
            Assert.False(canClose);
            Assert.True(QMService.IsConnected);
            Assert.Single(FileTransfersManager.Instance);
            AnsweringYes(() => canClose = creator.CanCloseDesignEvenIfTransferring());
            Assert.True(canClose);
            Assert.Empty(FileTransfersManager.Instance);
            Assert.False(QMService.IsConnected);

            // the host ends there: in the next one, the windows and the queue follow the connection again
            listeners.SetValue(QMService.Instance, windowsAndQueue);
        }
    }
}
