using System;
using System.ComponentModel;

namespace Torrira.WebService.Tools.Common
{
    /// <summary>
    /// Reads the outcome of an asynchronous web-service call.
    /// </summary>
    public static class AsyncErrorHandler
    {
        /// <summary>
        /// True when the call ended without error and was not cancelled, so its Result can be read.
        /// </summary>
        public static bool IsAsyncCallOk(AsyncCompletedEventArgs _e)
        {
            return _e.Error == null && !_e.Cancelled;
        }

        /// <summary>
        /// Message of the innermost exception of the call, empty when there is none.
        /// </summary>
        public static string GetInnerExceptionMsg(AsyncCompletedEventArgs _e)
        {
            Exception error = _e.Error;
            if (error == null)
            {
                return "";
            }
            while (error.InnerException != null)
            {
                error = error.InnerException;
            }
            return error.Message;
        }
    }
}
