using System.Net;
using System.Net.Sockets;

namespace Torrira.Tests
{
    /// <summary>
    /// Takes the SQL Server port of the stand-in directory's server (127.0.0.1:1433) and never
    /// answers, so a connection there fails only after its 2 s timeout: a threaded task is still
    /// found active right after its manager starts it (once the pool, which fails at once after a
    /// failed connection, is cleared).
    /// </summary>
    internal static class SilentSqlServer
    {
        private static TcpListener m_listener;

        public static void Start()
        {
            lock (typeof(SilentSqlServer))
            {
                if (m_listener == null)
                {
                    m_listener = new TcpListener(IPAddress.Loopback, 1433);
                    try
                    {
                        m_listener.Start();
                    }
                    catch (SocketException)
                    {
                        // Another test run on this machine holds the port the same way.
                    }
                }
            }
        }
    }
}
