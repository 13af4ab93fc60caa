/*
 * Turns a service provider's web reply into a result code, explanation text and user id, either by
 * parsing an XML body or from values passed in directly; an empty reply keeps the defaults of 0,
 * empty text and -1.
 */
using System.Xml;
using System;

namespace Torrira.Data.Project.CamiProject {
    internal class ServiceProviderRetVal {
        private int code = 0;
        private string explanation = String.Empty;
        private int userId = -1;

        internal ServiceProviderRetVal(System.Text.StringBuilder _sbWebResponse) {
            if (_sbWebResponse.Length > 0)
                ParseResponse(_sbWebResponse.ToString());
        }

        internal ServiceProviderRetVal(int _code, string _message) {
            code = _code;
            explanation = _message;
        }

        private void ParseResponse(string _webResponse) {

            int rindex = _webResponse.IndexOf("<?xml");

            // Any text before the XML declaration is dropped; when it starts at index 0 or is
            // absent (-1), the reply is used as is.
            if (rindex > 0)
                _webResponse = _webResponse.Substring(rindex);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            // Malformed XML throws here, and the exception leaves the constructor.
            doc.LoadXml(_webResponse);

            XmlNodeList nodelist = doc.GetElementsByTagName("code");
            // Only the first matching element counts; a non-numeric value sets the field to 0, as
            // TryParse does on failure.
            if (nodelist.Count > 0)
                Int32.TryParse(nodelist[0].InnerText, out code);

            nodelist = doc.GetElementsByTagName("explanation");
            if (nodelist.Count > 0)
                explanation = nodelist[0].InnerText;

            nodelist = doc.GetElementsByTagName("userId");
            // So an unparseable userId gives 0, not the default -1.
            if (nodelist.Count > 0)
                Int32.TryParse(nodelist[0].InnerText, out userId);
        }

        internal int Code { get { return code; } }
        internal string Explanation { get { return explanation; } }
        internal int UserId { get { return userId; } }
    }

}
