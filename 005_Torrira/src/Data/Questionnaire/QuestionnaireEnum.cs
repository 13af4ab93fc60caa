namespace Torrira.Data.Questionnaire
{
    /// <summary>
    /// Transaction Parametere
    /// </summary>
    public enum TransactionParametere
    {
        /// <summary>
        /// Id
        /// </summary>
        Id,
        /// <summary>
        /// Label
        /// </summary>
        Label,
        /// <summary>
        /// Message
        /// </summary>
        Message,
        /// <summary>
        /// Language
        /// </summary>
        Language
    }

    /// <summary>
    /// Transaction Status
    /// </summary>
    public enum TransactionStatus
    {
        /// <summary>
        /// Pending
        /// </summary>
        Pending,
        /// <summary>
        /// Done
        /// </summary>
        Done,
        /// <summary>
        /// Rejected
        /// </summary>
        Rejected,
        /// <summary>
        /// Error
        /// </summary>
        Error,
        /// <summary>
        /// Discarded
        /// </summary>
        Discarded,
        /// <summary>
        /// Commited
        /// </summary>
        Commited
    }
}
