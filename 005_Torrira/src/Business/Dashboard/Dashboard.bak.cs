using System;
using System.Collections.Generic;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Business.Dashboard
{
    /// <summary>
    /// This class holds a dashboard definition and its columns.
    /// </summary>
    [Serializable]
    public class TorriraDashboard
    {
        #region Variable(s) Declaration

        private int id;
        private string name;
        private uint contexId;
        private DashboardType type;

        #endregion

        #region Properties

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public uint ContextId
        {
            get { return contexId; }
            set { contexId = value; }
        }

        public DashboardType Type
        {
            get { return type; }
            set { type = value; }
        }

        public DashboardColumnCollection DashboardColumns
        {
            get { return columns; }
            set { columns = value; }
        }

        #endregion

        #region Structure & Modeling Related
     
        /// <summary>
        /// Set at the field so that every constructor, including those that never load columns,
        /// leaves a non-null empty collection.
        /// </summary>
        private DashboardColumnCollection columns = new DashboardColumnCollection();
        /// <summary>
        /// this constructor loads this object from a given dataset container in the context, which has 2 tables.
        /// Table1:- Dashboard object properties (e.g. NPO name, NPO ID, NPO Type .etc.)
        /// Table2:- Dsahboard Culumns (e.g., NPO driver1 id, driver1 name, driver2 id etc.)
        /// </summary>
        /// <param name="_dataSet">Dataset from which object will be created.</param>
        internal TorriraDashboard(DataSet _dataSet)
        {
            Load(_dataSet);
        }

        /// <summary>
        /// this constructor loads this object from a given datatable container in the context.
        /// Table:- Dashboard object properties (e.g. NPO name, NPO ID, NPO Type .etc.)
        /// </summary>
        /// <param name="_dataTable">Dataset from which object will be created.</param>
        internal TorriraDashboard(DataTable _dataTable)
        {
            Load(_dataTable);
        }

        /// <summary>
        /// this constructor loads this object from a given DataRow in the context.
        /// Summary:- Dashboard object properties (e.g. NPO name, NPO ID, NPO Type .etc.)
        /// </summary>
        /// <param name="_dataRow">Dataset object from which object will be created.</param>
        internal TorriraDashboard(DataRow _dataRow)
        {
            Load(_dataRow);
        }
        
        /// <summary>
        /// This internal constructor optionally loads the columns too
        /// </summary>
        /// <param name="_dataSet"></param>
        /// <param name="_includeColumns"></param>
        internal TorriraDashboard(DataSet _dataSet, bool _includeColumns)
        {
            Load(_dataSet, _includeColumns);
        }
        #endregion

        #region Common Methods

        /// <summary>
        /// This method loads the dashboard including its columns.
        /// </summary>
        /// <param name="_dataSet"></param>
        void Load(DataSet _dataSet)
        {
            Load(_dataSet, true);
        }

        /// <summary>
        /// This method loads the dashboard properties and, if requested, its columns
        /// </summary>
        /// <param name="_dataSet"></param>
        /// <param name="_includeColumns"></param>
        void Load(DataSet _dataSet, bool _includeColumns)
        {
            // The dashboard needs at least one table holding at least one row; a null set, no
            // tables or an empty first table all throw "cannot be found". Only the first row of
            // that table is read.
            if (_dataSet != null && _dataSet.Tables.Count >= 1 && _dataSet.Tables[0].Rows.Count != 0)
            {
                LoadProperties(_dataSet.Tables[0].Rows[0]);

                if (_includeColumns)
                {
                    // Columns are taken only from the second table, and the count must be exactly
                    // 2, so a set with three or more tables throws here even though the second
                    // table is present.
                    if (_dataSet.Tables.Count != 2)
                    {
                        throw new Exception("Specified Dashboard columns cannot be found.");
                    }

                    LoadColumns(_dataSet.Tables[1]);
                }
            }
            else
            {
                throw new Exception("Specified Dashboard cannot be found.");
            }

        }

        /// <summary>
        /// this function loads data from data table
        /// </summary>
        /// <param name="_dataTable"></param>
        void Load(DataTable _dataTable)
        {
            // An empty or null table throws; rows after the first are ignored.
            if (_dataTable != null && _dataTable.Rows.Count > 0)
            {
                LoadProperties(_dataTable.Rows[0]);
            }
            else
            {
                throw new Exception("Specified Dashboard cannot be found.");
            }
        }

        /// <summary>
        /// this function loads data from datarow
        /// </summary>
        /// <param name="_dataRow"></param>
        void Load(DataRow _dataRow)
        {
            LoadProperties(_dataRow);
        }

        /// <summary>
        /// this function loads property from datarow
        /// </summary>
        /// <param name="_dataRow"></param>
        internal void LoadProperties(DataRow _dataRow)
        {
            // The id is read by position, not by name, so the id column must come first in the row
            // whatever it is called.
            id = Convert.ToInt32(_dataRow[0]);
            name = VxDataSetAccessor.GetFieldStringValue(_dataRow, "Name", "");
            // A missing value gives 0. The cast to uint runs unchecked by default, so a stored -1
            // becomes 4294967295.
            contexId = (uint)VxDataSetAccessor.GetFieldIntValue(_dataRow, "contexId", 0);
            // A missing value gives the enum value 0, whether or not DashboardType names a member
            // for it.
            type = (DashboardType)VxDataSetAccessor.GetFieldIntValue(_dataRow, "type", 0);
        }

        /// <summary>
        /// this function loads Rows to columns
        /// </summary>
        /// <param name="_dataTable"></param>
        internal void LoadColumns(DataTable _dataTable)
        {
            // Clearing first makes a reload replace the columns instead of adding to them.
            columns.Clear();

            foreach (DataRow row in _dataTable.Rows)
            {
                columns.Add(new DashboardColumn(row));
            }
        }

        #endregion

        #region Update Methods

        /// <summary>
        /// Returns a new list of the columns whose HasChanged is true, in collection order. It is
        /// empty, never null, when nothing changed.
        /// </summary>
        internal List<DashboardColumn> GetModifiedColumns()
        {
            List<DashboardColumn> modifiedColumns = new List<DashboardColumn>();

            foreach (DashboardColumn column in columns)
            {
                if (column.HasChanged)
                {
                    modifiedColumns.Add(column);
                }
            }

            return modifiedColumns;
        }

        #endregion
    }
}
