using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Torrira.Tests
{
    /// <summary>
    /// Runs the stand-in questionnaire server (stubs/QuestionnaireServer) on a free port of
    /// 127.0.0.1 with an empty data folder of its own, for the tests of the client.
    /// </summary>
    public class QuestionnaireServerFixture : IDisposable
    {
        private readonly Process m_server;

        public QuestionnaireServerFixture()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "qms-" + Guid.NewGuid().ToString("N"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;

            // tests/Torrira.Tests/bin/<configuration>/net48 -> stubs/QuestionnaireServer/bin/<configuration>/net48
            DirectoryInfo output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string root = output.Parent.Parent.Parent.Parent.Parent.FullName;
            string server = Path.Combine(root, "stubs", "QuestionnaireServer", "bin", output.Parent.Name, output.Name, "QuestionnaireServer.exe");
            m_server = Process.Start(new ProcessStartInfo("mono", "\"" + server + "\" " + port + " \"" + DataFolder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // the server tells when it listens
            m_server.StandardOutput.ReadLine();
        }

        public string Url { get; private set; }

        public string DataFolder { get; private set; }

        /// <summary>
        /// Keeps a sign-in to this server in the client's settings, as its login window does: the
        /// library and appearance-scheme calls read it there.
        /// </summary>
        public void KeepSignIn(string _user, string _password)
        {
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(Torrira.WebService.DataManager.Client.QMService).Assembly
                .GetType("Torrira.WebService.DataManager.Client.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["ServerAddress"] = Url;
            settings["UserName"] = _user;
            settings["Password"] = _password;
            settings["Context"] = "Default";
        }

        /// <summary>A field of the object or of a class it derives from, private ones included.</summary>
        public static T Field<T>(object _owner, string _name)
        {
            for (Type type = _owner.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(_owner);
            }
        }

        /// <summary>The text of a message box shown by Mono's WinForms, null for another window.</summary>
        public static string MessageBoxText(Form _form)
        {
            return _form.GetType().Name == "MessageBoxForm"
                ? Field<string>(_form, "msgbox_text")
                : null;
        }

        /// <summary>
        /// Runs the action on the one UI thread of the client tests (a message loop of its own, so
        /// that the forms made in one test still take the calls of the next), as on the UI thread of
        /// a host: the asynchronous calls of the client end on it. The windows shown meanwhile go to
        /// _answer (true: it has answered the window, setting its DialogResult), the other message
        /// boxes are closed, and after 30 s any modal window still open.
        /// </summary>
        public static void RunAsHost(Action _action, Func<Form, bool> _answer = null)
        {
            Exception error = null;
            UiThread.Send(_state =>
            {
                DateTime deadline = DateTime.Now.AddSeconds(30);
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    timer.Tick += (_sender, _e) =>
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            if (_answer != null && form.Visible && _answer(form))
                            {
                                return;
                            }
                            if (MessageBoxText(form) != null || (form.Modal && DateTime.Now > deadline))
                            {
                                form.Close();
                                return;
                            }
                        }
                    };
                    timer.Start();
                    try
                    {
                        _action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                }
            }, null);
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        private static SynchronizationContext s_uiThread;

        private static SynchronizationContext UiThread
        {
            get
            {
                lock (typeof(QuestionnaireServerFixture))
                {
                    if (s_uiThread == null)
                    {
                        ManualResetEvent started = new ManualResetEvent(false);
                        Thread thread = new Thread(() =>
                        {
                            s_uiThread = new WindowsFormsSynchronizationContext();
                            SynchronizationContext.SetSynchronizationContext(s_uiThread);
                            started.Set();
                            Application.Run();
                        });
                        thread.IsBackground = true;
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                        started.WaitOne();
                    }
                    return s_uiThread;
                }
            }
        }

        public void Dispose()
        {
            m_server.Kill();
            m_server.WaitForExit();
            Directory.Delete(DataFolder, true);
        }
    }
}
