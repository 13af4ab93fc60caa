/*
 * Serves as the base of every library item: holds ID, name, description, a change state and a
 * last-modified stamp, plus reflection-based export to ADO.NET tables. An ID of -1 makes an item
 * New; setters call SetStateModified, which moves only Unmodified items to Modified and stamps the
 * time. Delete marks an item Deleted, and collection owners drop such items in their AcceptChanges
 * overrides. CreateTypedDataTable builds one column per scalar public property, ToDataRow fills a
 * row from same-named properties, and ToDataSet combines them for the item itself.
 */
using System;
using System.Data;
using System.Reflection;

namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Item state
    /// </summary>
    public enum QLibItemState
    {
        New = 0,
        Modified = 1,
        Unmodified = 2,
        Deleted = 3,
        /// <summary>
        /// Alias with the same value as Deleted, so both names compare equal.
        /// </summary>
        Removed = Deleted
    }

    /// <summary>
    /// Base clas for all items.
    /// </summary>
    public class QLibItem
    {
        #region -- Fields --
        // Item identifier. (Id in database, >0, unknown item = -1)
        private int m_id;

        // Item name.
        private string m_name;

        // Item state.
        private QLibItemState m_state = QLibItemState.Unmodified;

        // Item key.
        private int m_uniqueKey = -1;

        // Description 
        private string m_description = "";

        //LastModified.
        private DateTime m_lastModified = DateTime.UtcNow;
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Only -1 yields New; every other ID, including 0, leaves the state Unmodified.
        /// </summary>
        protected QLibItem(int _id)
        {
            m_id = _id;

            if (_id == -1)
                m_state = QLibItemState.New;
        }
        #endregion

        #region -- Properties --
        public int UniqueKey
        {
            get { return m_uniqueKey; }
            set { m_uniqueKey = value; }
        }

        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public QLibItemState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public virtual string Name
        {
            get { return m_name; }
            set
            {
                if (m_name != value)
                {
                    m_name = value;
                    SetStateModified();
                }
            }
        }

        public string Description
        {
            get { return m_description; }
            set
            {
                if (m_description != value)
                {
                    m_description = value;
                    SetStateModified();
                }
            }
        }

        public DateTime LastModified
        {
            get { return m_lastModified; }
            set { this.m_lastModified = value; }
        }
        #endregion

        #region -- General Methods --
        public virtual void AcceptChanges()
        {
            m_state = QLibItemState.Unmodified;
        }

        public void Delete()
        {
            m_state = QLibItemState.Deleted;
        }

        /// <summary>
        /// New and Deleted items keep their state, so editing a deleted item does not revive it;
        /// LastModified is stamped only on the Unmodified to Modified step.
        /// </summary>
        protected void SetStateModified()
        {
            if (m_state == QLibItemState.Unmodified)
            {
                m_state = QLibItemState.Modified;
                m_lastModified = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Checked against concrete types; texts, choices and plain QLibFile objects fall through
        /// to Unknown.
        /// </summary>
        public QLibItemType GetQItemType()
        {
            if (this is QLibQuestion)
            {
                return QLibItemType.Question;
            }
            else if (this is QLibChoiceList)
            {
                return QLibItemType.ChoiceList;
            }
            else if (this is QLibJavascriptFile)
            {
                return QLibItemType.JavascriptFile;
            }
            else if (this is QLibIncludeFile)
            {
                return QLibItemType.IncludeFile;
            }
            else if (this is QLibItemFolder)
            {
                return QLibItemType.Folder;
            }
            return QLibItemType.Unknown;
        }
        #endregion

        #region -- Method(s) (DataTable) --
        /// <summary>
        /// Virtual so containers can append tables for their children after this single-row table.
        /// </summary>
        public virtual DataSet ToDataSet()
        {
            DataSet ds = new DataSet();

            DataTable dt = CreateTypedDataTable(this.GetType());
            ds.Tables.Add(dt);

            dt.Rows.Add(this.ToDataRow(dt));

            return ds;
        }

        public virtual DataRow ToDataRow(DataTable _dt)
        {
            DataRow row = _dt.NewRow();
            Type t = this.GetType();
            // Columns with no same-named property on the runtime type are left unset in the row.
            foreach (DataColumn col in _dt.Columns)
            {
                PropertyInfo prop = t.GetProperty(col.ColumnName);
                if (prop != null)
                {
                    row[col] = prop.GetValue(this, null);
                }
            }
            return row;
        }

        /// <summary>
        /// Create datatable from classes of type "_objType".
        /// </summary>
        /// <param name="_objType"></param>
        /// <returns></returns>
        public static DataTable CreateTypedDataTable(Type _objType)
        {
            // The table takes the type's simple name, which QLibItemFactory uses to find the type
            // again.
            DataTable dt = new DataTable(_objType.Name);
            PropertyInfo[] properties = _objType.GetProperties();
            foreach (PropertyInfo prop in properties)
            {
                Type t = prop.PropertyType;
                // Skips properties typed as a direct subclass of QLibItem, such as
                // QLibQuestion.ChoiceList, and generic types such as the List<T> collections, so
                // only single values become columns.
                if (t.BaseType != typeof(QLibItem) && !t.IsGenericType)
                {
                    dt.Columns.Add(new DataColumn(prop.Name, prop.PropertyType));
                }
            }

            return dt;
        }
        #endregion
    }
}
