// Stand-in of the survey platform (its web API can't be had here): serves the JSON HTTP API that the
// survey-platform proxy calls on http://127.0.0.1:<port>/, for clients that send "Authorization:
// Client <key>", and keeps everything in memory until it stops.
using System;
using System.Net;
using System.Threading;

namespace SurveyPlatform
{
    public class Program
    {
        public static void Main(string[] _args)
        {
            int port;
            if (_args.Length != 2 || !int.TryParse(_args[0], out port))
            {
                Console.WriteLine("usage: SurveyPlatform.exe <port> <clientKey>");
                return;
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Platform platform = new Platform(_args[1]);
            Console.WriteLine("Survey platform listening on http://127.0.0.1:{0}/", port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_state => platform.Serve(context));
            }
        }
    }
}
