/*
 * Builds in code a DataSet of four tables: tool types, tools, the scripts of a type, and the
 * settings of a tool. Each table is keyed by its own integer id column. Tools and scripts refer to
 * a type by typeId, and settings refer to a tool by toolId. No DataRelation or constraint links
 * the tables, so nothing here ties a row to an existing parent.
 */
using System;
using System.Data;

namespace Torrira.WebTools.Data
{
    /// <summary>
    /// Typed DataSet of the tool catalogue (Tools.xml): tool types, tools, the scripts of a type
    /// and the settings of a tool.
    /// </summary>
    [Serializable]
    public class DataSetTools : DataSet
    {
        public DataSetTools()
        {
            this.DataSetName = "DataSetTools";

            DataTable type = this.Tables.Add("WebToolType");
            type.Columns.Add("typeId", typeof(int));
            type.Columns.Add("name", typeof(string));
            type.Columns.Add("className", typeof(string));
            // Setting the primary key makes typeId unique and non-null, so Rows.Find works on it
            // and adding a duplicate id throws.
            type.PrimaryKey = new DataColumn[] { type.Columns["typeId"] };

            DataTable tool = this.Tables.Add("WebTool");
            tool.Columns.Add("toolId", typeof(int));
            tool.Columns.Add("typeId", typeof(int));
            tool.Columns.Add("name", typeof(string));
            tool.PrimaryKey = new DataColumn[] { tool.Columns["toolId"] };

            DataTable script = this.Tables.Add("WebToolTypeScript");
            script.Columns.Add("scriptId", typeof(int));
            script.Columns.Add("typeId", typeof(int));
            script.Columns.Add("src", typeof(string));
            script.PrimaryKey = new DataColumn[] { script.Columns["scriptId"] };

            DataTable setting = this.Tables.Add("WebToolSetting");
            setting.Columns.Add("settingId", typeof(int));
            setting.Columns.Add("toolId", typeof(int));
            setting.Columns.Add("name", typeof(string));
            setting.Columns.Add("value", typeof(string));
            setting.PrimaryKey = new DataColumn[] { setting.Columns["settingId"] };
        }
    }
}
