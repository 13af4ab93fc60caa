/*
 * Caches WebToolType objects by id for one WebToolManager, creating each from its WebToolType
 * table row on first request. GetType loads a single id on demand; GetTypes walks every row,
 * adding any type not yet cached. Both return the cached instances, so each type and its script
 * list is built once per manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using Torrira.WebTools.Data;

namespace Torrira.WebTools
{
     [ComVisible(false)]
     public class WebToolTypeManager
    {
        private WebToolManager manager;
        /// <summary>
        /// Shared by GetType and GetTypes; no lock guards it.
        /// </summary>
        private Dictionary<int, WebToolType> m_types = new Dictionary<int, WebToolType>();

        public WebToolTypeManager(WebToolManager _manager)
        {
            manager = _manager;
        }

        public WebToolType GetType(int id)
        {
            if (!m_types.ContainsKey(id))
            {
                // An id with no row adds nothing, so the lookup below throws KeyNotFoundException.
                DataRow[] rows = manager.GetWebTools().Tables["WebToolType"].Select("typeId=" + id.ToString());
                foreach (DataRow row in rows)
                {
                    // If two rows share a typeId, the second Add in AddTypes throws
                    // ArgumentException.
                    AddTypes(row);
                    
                }
            }
            return m_types[id];
        }

        public List<WebToolType> GetTypes()
        {
            DataSetTools ws = manager.GetWebTools();
            
            List<WebToolType> types = new List<WebToolType>();
            DataRowCollection dr = ws.Tables["WebToolType"].Rows;
            foreach (DataRow row in dr)
            {
                int typeid = Convert.ToInt32(row["typeId"]);
                if (!m_types.ContainsKey(typeid))
                {
                    WebToolType wtt = new WebToolType(typeid, row["name"].ToString(), row["className"].ToString(), manager);
                    m_types.Add(wtt.Id, wtt);
                }
                // The result follows the table's row order, including types cached earlier by
                // GetType.
                types.Add(m_types[typeid]);
            }
            return types;
        }

        private void AddTypes(DataRow row)
        {
            // Uses an unboxing cast where GetTypes uses Convert.ToInt32, so this path needs an
            // Int32 column.
            WebToolType wtt = new WebToolType((int)row["typeId"], row["name"].ToString(), row["className"].ToString(), manager);
            m_types.Add(wtt.Id, wtt);
        }

        
    }
}
