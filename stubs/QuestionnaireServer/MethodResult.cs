// Stand-in of the questionnaire server: the result of an operation, as the client's proxies read it.
namespace QuestionnaireServer
{
    public class MethodResult
    {
        public bool Success;
        public int ErrorCode;
        public string ExceptionMessage;
        public string ExceptionClass;
    }
}
