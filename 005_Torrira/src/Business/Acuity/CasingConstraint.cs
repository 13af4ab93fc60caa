namespace Torrira.Business.Acuity
{
    /// <summary>
    /// Specify the constraint casing of a question.
    /// Note : This constraint should only be respected
    /// on CSInterview instance.
    /// </summary>
    public enum CasingConstraint
    {
        /// <summary>
        /// 0 is the default, meaning no casing is forced.
        /// </summary>
        None = 0,
        
        AllCaps = 1,
        
        FirstLetterCaps = 2
    }
}
