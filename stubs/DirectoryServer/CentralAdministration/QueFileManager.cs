// Stand-in for the directory server's client library (the server can't be had here): the export of
// a questionnaire gives what the directory holds of it (its item, pages and fields) as XML.
using System;
using System.Xml.Linq;

namespace DirectoryServer.CentralAdministration
{
    public class QueFileManager
    {
        private uint m_userId;

        public QueFileManager(uint _userId)
        {
            m_userId = _userId;
        }

        public string ExportQuestionnaireToXML(int _questionnaireId)
        {
            XElement questionnaire = new XElement(DirectoryStore.Find((uint)_questionnaireId));
            questionnaire.Elements("Item").Remove();
            return questionnaire.ToString();
        }
    }
}
