// Stand-in for the directory server's client library (the server can't be had here): what the
// directory knows of a telephony server.
using System;

namespace DirectoryServer
{
    [Serializable]
    public class ProntoSystemInfo
    {
        public string m_providerType;

        public ProntoSystemInfo(string _providerType)
        {
            m_providerType = _providerType;
        }
    }
}
