/*
 * Turns web-service MethodResult values into message boxes and a success flag. There are two
 * overloads, one for each service's result type. Only the questionnaire overload tries to restore
 * a lost session. Any exception raised while checking, such as a null result, shows a
 * resource-string connection error and gives false.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Torrira.WebService.DataManager.Client
{
    class ErrorHandler
    {
        public static void Display(Exception _e, string _resourceString)
        {
            MessageBox.Show(_e.Message, ResourceProvider.GetString(_resourceString),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true on success, or when the message is exactly "User not authenticated" and
        /// QMService.Instance.ReConnect succeeds. A true result after reconnecting means the
        /// session was restored, not that the failed call was repeated.
        /// </summary>
        public static bool HandleWebServiceResult(QuestionnaireManager.MethodResult _wsresult)
        {
            try
            {
                if (_wsresult.Success)
                    return true;
                
                if (_wsresult.ExceptionMessage == @"User not authenticated")
                {
                    if (!QMService.Instance.ReConnect())
                    {
                        MessageBox.Show(_wsresult.ExceptionMessage, @"Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    else
                        return true;
                }
                else
                {
                    MessageBox.Show(_wsresult.ExceptionMessage, @"Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                // Also catches exceptions thrown by ReConnect or by a null _wsresult.
                MessageBox.Show(ResourceProvider.GetString(@"TransferManager_ConnectionFailedException"), ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// No reconnect attempt here: any unsuccessful result shows its ExceptionMessage and gives
        /// false.
        /// </summary>
        public static bool HandleWebServiceResult(AppearanceSchemeManager.MethodResult _wsresult)
        {
            try
            {
                if (_wsresult.Success)
                    return true;

                MessageBox.Show(_wsresult.ExceptionMessage, @"Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                MessageBox.Show(ResourceProvider.GetString(@"TransferManager_ConnectionFailedException"), ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
