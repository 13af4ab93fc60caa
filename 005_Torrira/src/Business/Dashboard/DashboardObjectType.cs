/*
 * Wraps one database row that describes a dashboard object type. The constructor reads the integer
 * "Type" column (0 if absent) and the "Name" column (empty if absent) once, and exposes them
 * through read-only properties. A separate static Parse maps a fixed set of text keys to the
 * integers 0 to 4.
 */
using System;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Business.Dashboard
{
    /// <summary>
    /// Provides information about an object type according to database entries
    /// </summary>
    [Serializable]
    public class DashboardObjectType
    {

        private DashboardType type = DashboardType.Unknown;
        private string label;

        public DashboardType ObjectType
        {
            get { return type; }
        }

        public string ObjectLabel
        {
            get { return label; }
        }


        public DashboardObjectType(System.Data.DataRow _dataRow)
        {
            Load(_dataRow);
        }

        private void Load(System.Data.DataRow _dataRow)
        {
            // The stored integer is cast directly to DashboardType, so any number read from the
            // row becomes the enum value as it is.
            type = (DashboardType)VxDataSetAccessor.GetFieldIntValue(_dataRow, "Type", 0);
            label = VxDataSetAccessor.GetFieldStringValue(_dataRow, "Name", "");
        }

        public static int Parse(string _value)
        {
            // Null input throws, but unmatched text returns -1 instead. The input is trimmed
            // before each comparison, so " ByAgent " returns 1.
            if (_value == null)
                throw new Exception("Invalid value: parameter is null");
            if (_value.Trim() == "ByProject")
                return 0;
            if (_value.Trim() == "ByAgent")
                return 1;
            if (_value.Trim() == "ByQuotas")
                return 2;
            if (_value.Trim() == "ByCapiProject")
                return 3;
            if (_value.Trim() == "ByCapiInterviewer")
                return 4;

            return -1; //unknown value
        }
    }
}
