using Torrira.Business.Dashboard;
using System.Data;
using Torrira.Common.DataAccessLayer;
using System;
using System.Runtime;

namespace Torrira.Business.Dashboard
{
    /// <summary>
    /// It is a single Dashboard Column
    /// </summary>
    [Serializable()]
    public class DashboardColumn
    {
        public delegate void DashboardColumnChangedDelegate(bool _status);
        public event DashboardColumnChangedDelegate DashboardColumnChangedEvent;

        uint id, dashbordId;
        bool visibility, isCustom;
        string name, value;
        private bool hasChanged;
        uint order;
        uint userId;
        uint defaultOrder;
        string defaultValue;
        string thresholdOperator;
        float thresholdValue;

        //--------------------------------- PROPERTIES ---------------------------------//

        /// <summary>
        /// It tells whether the column was changed or not.
        /// </summary>
        public bool HasChanged
        {
            get { return hasChanged; }
        }

        /// <summary>
        /// It is the name of the Column. It stores the name of the Column
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // The event is raised only when the value really differs, so assigning the same
                // name leaves HasChanged untouched.
                if (name != value)
                {
                    // The flag is set before the field is written; once true it stays true until
                    // the column is loaded again.
                    DashboardColumnChangedEvent(true);
                    name = value;
                }
            }

        }

        /// <summary>
        /// It is the Id of the Column. 
        /// </summary>
        public uint Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// It is the id of the dashboard of this column
        /// </summary>
        public uint DashboardId
        {
            get
            {
                return dashbordId;
            }
        }

        /// <summary>
        /// It tells whether the column is Visible. 
        /// True means Visible
        /// False means InVisible
        /// </summary>
        public bool VisibilityState
        {
            get { return visibility; }

            set
            {
                // Same rule as Name: only a real change of visibility marks the column as changed.
                if (visibility != value)
                {
                    DashboardColumnChangedEvent(true);
                    visibility = value;
                }
            }
        }

        /// <summary>
        /// It tells whether the column is Custom. 
        /// True means yes
        /// False means no
        /// </summary>
        public bool IsCustom
        {
            get { return isCustom; }
            set
            {
                // Same rule as Name: only a real change of the custom flag marks the column as
                // changed.
                if (isCustom != value)
                {
                    DashboardColumnChangedEvent(true);
                    isCustom = value;
                }
            }
        }

        /// <summary>
        /// It is the id of the user related to this column.
        /// </summary>
        public uint UserId
        {
            get { return userId; }
        }

        /// <summary>
        /// It is the Value of the Column.It stores the formula of the Custom Column
        /// </summary>
        public string Value
        {
            get { return value; }
            // Unlike Name, VisibilityState and IsCustom, this setter does not raise the change
            // event, so HasChanged stays as it was.
            set { this.value = value; }
        }

        /// <summary>
        /// it is the order of the column related to the dashboard
        /// </summary>
        public uint Order
        {
            get
            {
                return order;
            }
            // Reordering does not raise the change event, so HasChanged does not reflect order
            // changes.
            set
            {
                order = value;
            }
        }

        public uint DefaultOrder
        {
            get
            {
                return defaultOrder;
            }
            set
            {
                defaultOrder = value;
            }
        }

        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public string ThresholdOperator
        {
            get { return thresholdOperator; }
            set { thresholdOperator = value; }
        }

        public float ThresholdValue
        {
            get { return thresholdValue; }
            set { thresholdValue = value; }
        }

        /// <summary>
        /// It initializes the Dashboard Column from a DataRow
        /// </summary>
        /// <param name="_dataRow">Data row contains the column Information</param>
        internal DashboardColumn(DataRow _dataRow)
        {
            // The handler is attached before Load so that the event is never raised with no
            // subscriber; raising a null event would throw.
            DashboardColumnChangedEvent += new DashboardColumnChangedDelegate(SetChangedStatus);
            Load(_dataRow);
        }


        private void Load(DataRow _dataRow)
        {
            // Missing or null fields fall back to the given defaults, so a sparse row still yields
            // a column with zero ids, empty strings and false flags.
            id = VxDataSetAccessor.GetFieldUIntValue(_dataRow, "columnId", 0u);

            name = VxDataSetAccessor.GetFieldStringValue(_dataRow, "name", "");
            dashbordId = VxDataSetAccessor.GetFieldUIntValue(_dataRow, "dashbordId", 0u);
            isCustom = VxDataSetAccessor.GetFieldBoolValue(_dataRow, "isCustom", false);
            visibility = VxDataSetAccessor.GetFieldBoolValue(_dataRow, "state", false);
            order = VxDataSetAccessor.GetFieldUIntValue(_dataRow, "order", 0u);
            userId = VxDataSetAccessor.GetFieldUIntValue(_dataRow, "userId", 0u);
            value = VxDataSetAccessor.GetFieldStringValue(_dataRow, "value", "");
            defaultOrder = VxDataSetAccessor.GetFieldUIntValue(_dataRow, "defaultOrder", 0u);
            defaultValue = VxDataSetAccessor.GetFieldStringValue(_dataRow, "defaultValue", "");
            thresholdOperator = VxDataSetAccessor.GetFieldStringValue(_dataRow, "thresholdOperator", "");
            thresholdValue = VxDataSetAccessor.GetFieldFloatValue(_dataRow, "thresholdValue", 0f);
            // Load writes the fields directly, so no setter marks the column as changed; this call
            // then clears the flag, so a freshly loaded column always reports HasChanged as false.
            DashboardColumnChangedEvent(false);
        }

        /// <summary>
        /// The only writer of hasChanged; it is reached through DashboardColumnChangedEvent.
        /// </summary>
        private void SetChangedStatus(bool _status)
        {
            hasChanged = _status;
        }

        public override bool Equals(object _obj)
        {

            // Two columns are equal when user, column id and dashboard id all match; name, order,
            // value and threshold are ignored.
            if (_obj is DashboardColumn && (UserId == ((DashboardColumn)_obj).UserId)
                && (Id == ((DashboardColumn)_obj).Id)
                && (DashboardId == ((DashboardColumn)_obj).DashboardId)
            )
            {
                return true;
            }
            else
                return false;
        }

        public override string ToString()
        {
            // Returns a fixed text, so two columns cannot be told apart by ToString.
            return "Torrira.Business.Dashboard.DashboardColumn";
        }
    }
}
