/*
 * Describes one kind of tool. At construction it resolves the stored class name to a class in the
 * Tools namespace and loads that type's script rows from the manager's data set. WebToolManager
 * later constructs tools from ClassType. GetScriptsAsText joins the script tags that a page needs
 * for every tool of this kind. Construction reads the data set and throws when the class is not
 * found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torrira.WebTools.Data;

namespace Torrira.WebTools
{
    public class WebToolType
    {
        public const string COLUMN_TYPEID = "typeId";
        public const string COLUMN_NAME = "name";
        public const string COLUMN_CLASSNAME = "className";

        public const string PARAM_TYPEID = "@typeId";
        private int m_id;
        private string m_name;
        private Type m_classType;
        /// <summary>
        /// Filled once by GetScripts during construction; the data set is not read again.
        /// </summary>
        private List<WebToolTypeScript> m_scripts = new List<WebToolTypeScript>();

        private WebToolManager manager;
        public WebToolType(int id, string name, string className, WebToolManager _manager)
        {
            // The manager and id must be assigned before GetScripts runs, since it reads both.
            manager = _manager;
            m_id = id;
            m_name = name;
            // Type.GetType without an assembly name searches only the calling assembly and
            // mscorlib, so tool classes must live in this assembly; e.g. "TorriraSlider" resolves
            // to Torrira.WebTools.Tools.TorriraSlider.
            m_classType = Type.GetType(this.GetType().Namespace + ".Tools." + className);
            // A bad className row makes type lookups in WebToolTypeManager throw from here.
            if (m_classType == null)
            {
                throw new Exception("WebTool with the type '" + className + "' does not exist");
            }
            GetScripts();
        }

        private void GetScripts()
        {
            DataSetTools webtools = manager.GetWebTools();
            // Selects rows for this type, e.g. "typeId=3" for Id 3.
            DataRow[] scripts = webtools.Tables["WebToolTypeScript"].Select("typeId=" + Id.ToString());
            for (int i = 0; i < scripts.Length; ++i)
            {
                DataRow row = scripts[i];
                m_scripts.Add(new WebToolTypeScript(Convert.ToInt32(row[WebToolTypeScript.COLUMN_ID]), this, row[WebToolTypeScript.COLUMN_SRC].ToString(), manager));
            }
        }

        // properties

        public int Id
        {
            get { return m_id; }
            // Changing Id does not reload Scripts or rekey the WebToolTypeManager cache.
            set { m_id = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public Type ClassType
        {
            get { return m_classType; }
            set { m_classType = value; }
        }

        public List<WebToolTypeScript> Scripts
        {
            get { return m_scripts; }
            set { m_scripts = value; }
        }

        public string GetScriptsAsText()
        {
            // Returns an empty string when there are no scripts; two scripts give two script tags
            // back to back, in row order.
            string html = "";
            foreach (WebToolTypeScript script in Scripts)
            {
                html += script.GetHTML();
            }
            return html;
        }
    }

    
}
