namespace Torrira.WebService.DataManager.Client.QuestionnaireManager
{
    public partial class MethodResult
    {
        /// <summary>
        /// Hands the result to ErrorHandler: true when the caller may go on.
        /// </summary>
        public bool HandleWebServiceResult()
        {
            return ErrorHandler.HandleWebServiceResult(this);
        }
    }
}
