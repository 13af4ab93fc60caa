/*
 * Runs the client command named in the first argument, with the server URL, user, password,
 * context, working directory and language that follow it. For select-item an item type comes
 * first, so its other arguments start one place later. The manager and transfers commands fall
 * through to a message loop that ends when no form is visible and the transfer queue allows
 * closing. The other known commands return 0 as soon as their call returns, and unknown commands
 * return 2.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client;
using Torrira.WebService.DataManager.Client.TransferQueue;
using Torrira.WebService.DataManager.Client.TransferQueue.Presentation;
using Torrira.WebTools;
using Vx_Common;

namespace Host
{
    /// <summary>
    /// Does the host's part for the client's COM classes:
    ///   Host &lt;command&gt; &lt;serverUrl&gt; &lt;user&gt; &lt;password&gt; &lt;context&gt; &lt;workingDir&gt; &lt;language&gt;
    /// with the commands manager, transfers, library, "select-item &lt;type&gt;", schemes and webtool.
    /// The windowed commands run until their last window is closed (hidden); the modal ones end when
    /// their call returns.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] _args)
        {
            // Exit code 2 for too few arguments: seven in all, or eight for select-item.
            if (_args.Length < 7 || (_args[0] == "select-item" && _args.Length < 8))
            {
                Console.Error.WriteLine("Host manager|transfers|library|select-item <type>|schemes|webtool <serverUrl> <user> <password> <context> <workingDir> <language>");
                return 2;
            }
            string command = _args[0];
            // With "select-item 4 url …" the URL is at index 2; every other command has it at
            // index 1.
            int first = command == "select-item" ? 2 : 1;
            string url = _args[first], user = _args[first + 1], password = _args[first + 2];
            string context = _args[first + 3], workingDir = _args[first + 4], language = _args[first + 5];

            switch (command)
            {
                case "manager":
                    // These forms are only shown here; break leads to the message loop below,
                    // which keeps the process alive while the forms are open.
                    new QuestionnaireManagementFormCreator().ShowQuestionnaireManagementForm(url, user, password, context, workingDir, language, 0);
                    break;
                case "transfers":
                    new FileTransfersFormCreator().ShowTransferQueueForm(url, user, password, context, workingDir, language, 0);
                    break;
                case "library":
                    new QLibServiceClient().ManageQuestionnaireLibrairy(url, user, password, context, workingDir, language, 0);
                    return 0;
                case "select-item":
                    // int.Parse throws on a non-numeric type argument, so the process ends with an
                    // unhandled exception rather than exit code 2.
                    IVoxDataSet item = new QLibServiceClient().SelectItemFromLibrary(int.Parse(_args[1]), url, user, password, context, workingDir, language, 0);
                    Console.WriteLine(item == null ? "(no item)" : ((VoxDataSet)item).DataSet.GetXml());
                    return 0;
                case "schemes":
                    new AppearanceSchemeServiceClient().ManageAppearanceSchemes(url, user, password, context, workingDir, language, 0);
                    return 0;
                case "webtool":
                    WebToolsClient webTools = new WebToolsClient();
                    string tools = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools");
                    WebToolManager manager = webTools.CreateToolManagerInstance(Path.Combine(tools, "Tools.xml"), Path.Combine(tools, "imgs"), Path.Combine(tools, "Javascripts"));
                    int toolId = 0;
                    // SelectTool fills toolId by reference, and the id is printed only when
                    // SelectTool returns true.
                    if (webTools.SelectTool(manager, ref toolId, language, 0))
                    {
                        Console.WriteLine(toolId);
                    }
                    return 0;
                default:
                    Console.Error.WriteLine("unknown command " + command);
                    return 2;
            }

            // Application.Run is given no main form, so the loop never ends by itself; the Idle
            // handler decides when to call ExitThread.
            Application.Idle += ExitWhenNoWindowIsShown;
            Application.Run();
            return 0;
        }

        private static void ExitWhenNoWindowIsShown(object _sender, EventArgs _e)
        {
            // Hidden forms stay in OpenForms, so the loop keeps running only while some form is
            // visible, not merely while one exists.
            foreach (Form form in Application.OpenForms)
            {
                if (form.Visible)
                {
                    return;
                }
            }
            // as the host closes: the client asks while transfers are pending; kept open, the queue shows again
            if (!new FileTransfersFormCreator().CanCloseDesignEvenIfTransferring())
            {
                // Once the queue is visible again, later idle checks return early until it is
                // hidden again.
                FilesTransfersForm.Instance.Show();
                return;
            }
            Application.ExitThread();
        }
    }
}
