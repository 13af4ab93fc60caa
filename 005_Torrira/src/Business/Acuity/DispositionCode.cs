namespace Torrira.Business.Acuity
{
    /// <summary>
    /// Specify the disposition resulted after a respondent interviewing session
    /// ended.
    /// </summary>
    public enum DispositionCode : byte
    {
        /// <summary>
        /// 0 means no disposition has been set yet.
        /// </summary>
        Empty = 0,
        /// <summary>
        /// Finished an interview normally.
        /// </summary>
        Completed = 1,
        /// <summary>
        /// Dropped an interview (closed it)
        /// </summary>
        Dropped = 2,
        /// <summary>
        /// The selected respondent was not qualified to proceed
        /// with the interview.
        /// </summary>
        ScreenedOut = 3,
        /// <summary>
        /// The interview session was interupted and shall be resumed at
        /// a later time.
        /// </summary>
        Interrupted = 4,
        /// <summary>
        /// The survey quota was reached.
        /// </summary>
        OutOfQuota = 5,
        /// <summary>
        /// Special disposition code used to erase a previous disposition code.
        /// </summary>
        Reset = 6
    }
}
