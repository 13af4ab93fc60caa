/*
 * Input validation outcomes with explicit codes; 0 is success and 1 to 10 each name a distinct
 * rejection reason.
 */
namespace Torrira.Data.Questionnaire
{
    public enum InputValidationResult
    {
        success = 0,
        invalidinteger = 1,
        invalidfloat = 2,
        invalidatetime = 3,
        invalidemail = 4,
        invalidcustommask = 5,
        missinginput = 6,
        maximuminputreached = 7,
        invalidchoice = 8,
        invalidchoicecombination = 9,
        choiceselectedmorethanonce = 10
    }
}
