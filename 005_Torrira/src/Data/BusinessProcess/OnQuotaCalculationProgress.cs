using System;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Progress of a quota calculation: strata done out of the strata count.
    /// </summary>
    public delegate void OnQuotaCalculationProgress(double _currentStrata, double _strataCount);
}
