using System;

namespace Torrira.Business.Exceptions
{
    /// <summary>
    /// Exception that has localizable message.
    /// </summary>
    public class LocalizableException : ApplicationException
    {
        /// <summary>
        /// Gets or sets localization key to be used when retrieving the message.
        /// </summary>
        public String ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets an array of arguments to be used when constructing message from the template retrieved from localization resources.
        /// </summary>
        public Object[] Arguments { get; set; }

        /// <summary>
        /// Creates new instance of the exception
        /// </summary>
        /// <param name="errorCode">Error code to be used when localizing exception message.</param>
        /// <param name="arguments">Arguments to be applied to the localized exception message.</param>
        public LocalizableException(string errorCode, params object[] arguments)
        {
            // The error code is a localization key, not display text. Arguments fill the localized
            // message template.
            ErrorCode = errorCode;
            Arguments = arguments;
        }
    }
}
