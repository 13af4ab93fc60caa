using System;
using System.Data;

namespace Torrira.Data
{
    /// <summary>
    /// Saves the counter levels of one time slot, rows of the TimeSlotCounter table.
    /// </summary>
    [Serializable]
    public class TimeSlotCounters : BaseBusinessClass
    {
        /// <summary>
        /// Added rows get the number of the time slot they count for.
        /// </summary>
        public int Update(uint _projectID, DataSet _dataset, string _tablename, int _tslNumber)
        {
            foreach (DataRow row in _dataset.Tables[_tablename].Rows)
            {
                if (row.RowState == DataRowState.Added)
                    row["tslNumber"] = _tslNumber;
            }
            return CreateProjectDbClient((int)_projectID).UpdateFromSelectWithTable(_dataset, _tablename, "SELECT * FROM TimeSlotCounter");
        }
    }
}
