/*
 * A respondent change carries its project, user, a string respondent identifier and a date, and is
 * applied by Execute, which returns a bool. The enum lists thirteen respondent fields.
 */
using System;

namespace Torrira.Business.Respondents.ChangeManager
{
    public interface IChange
    {
        Int32 ProjectId { get; }
        Int32 UserID { get; }
        String Respondent { get; }
        DateTime ChangeDate { get; }
        bool Execute();
    }

    /// <summary>
    /// Values are implicit from 0 to 12, so inserting a member renumbers every member after it.
    /// </summary>
    public enum RespondentFieldChange
    {
        ResCallbackDate,
        ResCodeResult,
        ResPhone,
        RspPin,
        ResTimeZone,
        ResActive,
        ResIntervCall,
        Location,
        BringCaseBack,
        DialingMode,
        RestrictionOverride,
        ResNextIntervCall,
        CyclePhoneNumber
    }
}
