/*
 * One name/value setting of a tool, built by WebTool.Load from a WebToolSetting row whose columns
 * are named by the constants, or by SetSetting with id -1. The value can be replaced in place, and
 * TorriraSlider substitutes $ImageFolder in it when rendering.
 */
namespace Torrira.WebTools
{
    public class WebToolSetting
    {
        public const string COLUMN_ID = "settingId";
        public const string COLUMN_NAME = "name";
        public const string COLUMN_VALUE = "value";

        public const string PARAM_TOOLID = "@toolId";

        private int m_id;
        /// <summary>
        /// Back-reference to the owning tool, set once in the constructor.
        /// </summary>
        WebTool m_tool;
        private string m_name;
        private string m_value;

        public WebToolSetting(int id, WebTool tool, string name, string value)
        {
            m_id = id;
            m_tool = tool;
            m_name = name;
            m_value = value;
        }

        // properties

        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }


        public WebTool Tool
        {
            get { return m_tool; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// SetSetting writes here for an existing name, so the change is seen by later renders of
        /// the same tool instance.
        /// </summary>
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }
}
