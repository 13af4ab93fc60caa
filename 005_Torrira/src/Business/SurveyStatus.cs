namespace Torrira.Business
{
    #region SurveyStatus

    /// <summary>
    /// Stored as a byte; the values are not contiguous and there is no 0 or 2.
    /// </summary>
    public enum SurveyStatus : byte
    {
        /// <summary>
        /// Survey closed to public.
        /// </summary>
        Stopped = 1,

        /// <summary>
        /// Survey accept answers.
        /// </summary>
        Active = 3,

        /// <summary>
        /// Survey not online.
        /// </summary>
        NotOnline = 4,

        /// <summary>
        /// Survey finished.
        /// </summary>
        Completed = 5,

        /// <summary>
        /// Survey in the recycle bin.
        /// </summary>
        RecycleBin = 6
    }

    #endregion
}
