/*
 * Base for every tool kind: it holds the tool's id, type, name and owning manager, and it keeps
 * settings keyed by name. Settings are read lazily from the WebToolSetting table of the manager's
 * data set on the first use of Settings, GetSetting or SetSetting. Subclasses supply the HTML and
 * the matching parameter object. Instances are built by reflection in WebToolManager, so every
 * subclass needs a public constructor taking (int, WebToolType, string, WebToolManager) in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
namespace Torrira.WebTools
{
	[System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class WebTool
	{
        #region path constants
        public const string COLUMN_ID = "id";
        public const string COLUMN_NAME = "name";

        public const string PARAM_ID = "@id";
        #endregion path


        // data fields
        private int m_id;
        private WebToolType m_type;
        private string m_name;
        /// <summary>
        /// Keyed by setting name; a repeated name among a tool's rows makes Add throw inside Load.
        /// </summary>
        private Dictionary<string, WebToolSetting> m_settings = new Dictionary<string, WebToolSetting>();
        
        /// <summary>
        /// Set only after every row has been added, so a failed Load leaves it false and a later
        /// access tries again.
        /// </summary>
        private bool m_isLoaded;
        private WebToolManager manager;
        //properties
        protected WebToolManager Manager
        {
            get { return manager; }
        }
        
        public abstract string GetHTML();
        public abstract string GetHTML(IWebToolParams webToolParams);
        /// <summary>
        /// Parameter order must match the object array passed to Activator.CreateInstance in
        /// WebToolManager.
        /// </summary>
        public WebTool(int id, WebToolType type, string name, WebToolManager _manager)
		{
            manager = _manager;
			m_id = id;
            m_type = type;
            m_name = name;
        }

		// properties
		
		public int Id
		{
			get { return m_id; }
		}

        
        public WebToolType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public int TypeId
        {
            get { return m_type.Id; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Load's result is ignored here, so after a failure this returns whatever settings were
        /// added before the error.
        /// </summary>
        public Dictionary<string, WebToolSetting>.ValueCollection Settings
        {
            get {
                if (!m_isLoaded)
                {
                    Load();
                }
                return m_settings.Values;
            }
        }

        public bool IsLoaded
        {
            get { return m_isLoaded; }
        }

        // methods
        public bool Load()
        {
            if (m_isLoaded)
            {
                return true;
            }
            try
            {
                System.Data.DataTable tbl = manager.GetWebTools().Tables["WebToolSetting"];
                // The filter is built as text, e.g. "toolId=7" for Id 7.
                DataRow[] rows = tbl.Select("toolId=" + Id.ToString());
                for (int i = 0; i < rows.Length; ++i)
                {
                    DataRow row = rows[i];
                    WebToolSetting setting = new WebToolSetting(Convert.ToInt32(row[WebToolSetting.COLUMN_ID]), this, row[WebToolSetting.COLUMN_NAME].ToString(),
                        row[WebToolSetting.COLUMN_VALUE].ToString());
                    m_settings.Add(setting.Name, setting);
                }
            }
            catch 
            {
                // Any error reports false: a missing table, a failed id conversion or a duplicate
                // name.
                return false;
            }
            m_isLoaded = true;
            return true;
        }

        public WebToolSetting GetSetting(string name)
        {
            if(!m_isLoaded)
            {
                Load();
            }
            if (m_settings.ContainsKey(name))
            {
                return m_settings[name];
            }
            // Thrown for a name that is absent even after loading, so callers need every name they
            // ask for to be stored.
            throw new Exception("Setting: '" + name + "' is not found");
        }

        /// <summary>
        /// Loads first, so a value set here updates the stored setting of the same name.
        /// </summary>
        public void SetSetting(string name, string value)
        {
            if (!m_isLoaded)
            {
                Load();
            }
            if (m_settings.ContainsKey(name))
            {
                m_settings[name].Value = value;
            }
            else
            {
                // Id -1 marks a setting created in memory; both branches change only the
                // dictionary, not the data set rows.
                m_settings.Add(name, new WebToolSetting(-1, this, name, value));
            }
        }

        public abstract IWebToolParams CreateWebToolParamsInstance();
    }
}
