/*
 * Holds dashboard columns as a list and supplies a comparison that sorts them by ascending Order,
 * placing null columns before any non-null column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrira.Business.Dashboard
{
    [Serializable()]
    public class DashboardColumnCollection : List<DashboardColumn>
    {
        public int CompareColumnsOrder(DashboardColumn _column1, DashboardColumn _column2)
        {
            if (_column1 == null)
            {
                if (_column2 == null)
                    return 0;
                return -1;
            }
            if (_column2 == null)
                return 1;
            if (_column2.Order == _column1.Order)
                return 0;
            // Example: column1 with Order 5 and column2 with Order 3 returns 1, so column1 sorts
            // after column2.
            if (_column2.Order < _column1.Order)
                return 1;
            return -1;
        }
    }
}
