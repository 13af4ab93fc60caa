/*
 * Three quota enforcement rules, ordered from allowing interviews on closed strata (0) to
 * prohibiting them (2).
 */
namespace Torrira.Business.Project
{
    public enum QUOTAS_ENFORCEMENT_RULE_VALUES
    {
        Quota_EnforcementRules_AllowOnClosedStrata = 0,
        Quota_EnforcementRules_AllowOnClosedStrataButWarn = 1,
        Quota_EnforcementRules_ProhibitInterviewsOnClosedStrata = 2
    }
}
