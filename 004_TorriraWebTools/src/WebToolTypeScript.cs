/*
 * One script reference of a tool type, read from a WebToolTypeScript row. GetHTML builds a script
 * tag, replacing $ScriptFolder with the manager's current folder, e.g. "$ScriptFolder/a.js" with
 * folder "javascript" gives src="javascript/a.js".
 */
using System;

namespace Torrira.WebTools
{
    public class WebToolTypeScript
    {
        public const string COLUMN_ID = "scriptId";
        public const string COLUMN_SRC = "src";
        
        private int m_id;
        private WebToolType m_type;
        private string m_src;
        private WebToolManager manager;
        public WebToolTypeScript(int id, WebToolType type, string src, WebToolManager _manager)
        {
            manager = _manager;
            m_id = id;
            m_type = type;
            m_src = src;
        }

        // properties

        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public WebToolType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string Src
        {
            get { return m_src; }
            set { m_src = value; }
        }

        public string GetHTML()
        {
            // The folder is read on each call, so changing ScriptFolder affects later output; Src
            // is inserted unencoded.
            return "<script type=\"text/javascript\" src=\"" + m_src.Replace("$ScriptFolder", manager.ScriptFolder) + "\" ></script>";
        }
    
    }

}
