// Stand-in for the directory server's client library (the server can't be had here): a
// workstation, from the fields System.ComputerName, ProntoId and StationNo of its pages.
using System;
using System.Xml.Linq;

namespace DirectoryServer
{
    [Serializable]
    public class VxWorkStation : IVxWorkStation
    {
        private string m_computerName;
        private int m_prontoId;
        private int m_stationNo;

        internal VxWorkStation(XElement _workStation)
        {
            m_computerName = DirectoryStore.FieldUp(_workStation, "System.ComputerName") ?? "";
            m_prontoId = DirectoryStore.Int(DirectoryStore.FieldUp(_workStation, "ProntoId"));
            m_stationNo = DirectoryStore.Int(DirectoryStore.FieldUp(_workStation, "StationNo"));
        }

        public string ComputerName
        {
            get { return m_computerName; }
        }

        public int ProntoId
        {
            get { return m_prontoId; }
        }

        public int StationNo
        {
            get { return m_stationNo; }
        }
    }
}
