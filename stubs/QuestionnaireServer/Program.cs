// Stand-in of the questionnaire server: starts the ASP.NET web services of the www folder on http://127.0.0.1:<port>/.
using System;
using System.IO;
using System.Web.Hosting;

namespace QuestionnaireServer
{
    public class Program
    {
        public static void Main(string[] _args)
        {
            if (_args.Length != 2)
            {
                Console.WriteLine("usage: QuestionnaireServer.exe <port> <dataFolder>");
                return;
            }
            string dataFolder = Path.GetFullPath(_args[1]);
            string baseFolder = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(dataFolder);
            // The data folder gets the default users on its first start.
            if (!File.Exists(Path.Combine(dataFolder, "users.xml")))
                File.Copy(Path.Combine(baseFolder, "users.xml"), Path.Combine(dataFolder, "users.xml"));

            // ASP.NET loads the services and this host from the bin folder of the web folder.
            string webFolder = Path.Combine(baseFolder, "www");
            Directory.CreateDirectory(Path.Combine(webFolder, "bin"));
            // Only changed files are copied: a copy restarts the services of a server already running from here.
            foreach (string file in Directory.GetFiles(baseFolder))
            {
                string copy = Path.Combine(webFolder, "bin", Path.GetFileName(file));
                if ((file.EndsWith(".dll") || file.EndsWith(".exe")) && File.GetLastWriteTimeUtc(file) != File.GetLastWriteTimeUtc(copy))
                    File.Copy(file, copy, true);
            }

            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", webFolder);
            host.Run(int.Parse(_args[0]), dataFolder);
        }
    }
}
