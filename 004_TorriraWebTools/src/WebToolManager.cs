/*
 * Entry point that ties a tools XML file to image and script folders and hands out tool objects.
 * The data set is read once under a lock and shared; types are cached by WebToolTypeManager.
 * GetTool and GetTools find rows in the WebTool table, resolve the type and construct its
 * ClassType by reflection. Each call builds fresh tool instances, so their settings are reloaded
 * per instance. The HTML, parameter and script helpers each start from GetTool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torrira.WebTools.Data;
using System.Runtime.InteropServices;
namespace Torrira.WebTools
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
    public class WebToolManager
    {
        /// <summary>
        /// Null until the first GetWebTools call, then reused for the manager's lifetime.
        /// </summary>
        DataSetTools webtools;
        WebToolTypeManager m_types;
        /// <summary>
        /// Guards only the lazy load; the returned data set is then used without locking.
        /// </summary>
        private object syncroot = new object();
        string toolsfilename = "tools.xml";
        string imagefolder = "imgs";
        string scriptfolder = "javascript";
        public WebToolManager(string _toolsFileName, string _imageFolder, string _scriptFolder)
        {
            toolsfilename = _toolsFileName;
            imagefolder = _imageFolder;
            scriptfolder = _scriptFolder;
            // The type manager gets this instance so it can reach the data set.
            m_types = new WebToolTypeManager(this);
        }


        // methods
        public List<WebToolType> GetTypes()
        {
            return m_types.GetTypes();
        }

        public List<WebTool> GetTools(WebToolType _type)
        {
            List<WebTool> tools = new List<WebTool>();
            // Each row yields a new instance of the type's ClassType, given the row's toolId, the
            // type, the name and this manager.
            DataRow[] rows = GetWebTools().Tables["WebTool"].Select("typeId=" + _type.Id.ToString());
            for (int i = 0; i < rows.Length; ++i)
            {
                DataRow row = rows[i];
                WebTool tool = (WebTool)Activator.CreateInstance(_type.ClassType, new object[] { 
                    Convert.ToInt32(row["toolId"]),
                    _type, row[WebTool.COLUMN_NAME].ToString(), this });
                tools.Add(tool);
            }
            return tools;
        }

        public WebTool GetTool(int id)
        {
            DataRow[] rows = GetWebTools().Tables["WebTool"].Select("toolId=" + id.ToString());
            for(int i=0; i<rows.Length; ++i)
            {
                DataRow row = rows[i];
                // An unboxing cast, so the typeId column must hold Int32 values in the data set or
                // this throws.
                int typeid = (int)row["typeId"];
                WebToolType type = m_types.GetType(typeid);
                WebTool tool = (WebTool)Activator.CreateInstance(type.ClassType, new object[] { 
                    Convert.ToInt32(row["toolId"]),
                            type, row["name"].ToString(), this });
                // Only the first matching row is used; with no match the method returns null.
                return tool;
            }
            return null;
        }

        public IWebToolParams CreateWebToolParamsInstance(int id)
        {
            WebTool tool = GetTool(id);
            // An unknown id makes GetTool return null, so this call throws NullReferenceException;
            // the same holds for the two helpers below.
            return tool.CreateWebToolParamsInstance();
        }

        public string GetToolHtml(int id, IWebToolParams _params )
        {
            WebTool tool = GetTool(id);
            return tool.GetHTML(_params);            
        }

        public string GetToolScriptsHtml(int id)
        {
            WebTool tool = GetTool(id);
            // Scripts belong to the type, so every tool of one type yields the same tags.
            return tool.Type.GetScriptsAsText();
        }

        public string ImageFolder
        {
            get { return imagefolder; }
            set { imagefolder = value; }
        }

        public string ScriptFolder
        {
            get { return scriptfolder; }
            set { scriptfolder = value; }
        }
        
        public DataSetTools GetWebTools()
        {
            lock (syncroot)
            {
                if (webtools == null)
                {
                    webtools = new DataSetTools();
                    // A relative file name is resolved against the process's current directory;
                    // the file is read once, so later edits are not seen.
                    webtools.ReadXml(toolsfilename);
                }
                return webtools;
            }
        }


        public string ToolsFileName
        {
            get { return toolsfilename; }
        }
    }
}
