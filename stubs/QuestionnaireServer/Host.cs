// Stand-in of the questionnaire server: runs in the ASP.NET application domain and hands each HttpListener request to it.
using System;
using System.Net;
using System.Threading;
using System.Web;

namespace QuestionnaireServer
{
    public class Host : MarshalByRefObject
    {
        public void Run(int _port, string _dataFolder)
        {
            Store.DataFolder = _dataFolder;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
            listener.Start();
            Console.WriteLine("Questionnaire server on http://127.0.0.1:" + _port + "/, data in " + _dataFolder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_state => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)));
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
