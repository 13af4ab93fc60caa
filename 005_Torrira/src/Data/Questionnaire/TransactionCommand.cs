/*
 * Questionnaire text edit commands; NotSet, value 0, is the default for an unassigned field.
 */
namespace Torrira.Data.Questionnaire
{
    public enum TransactionCommand
    {
        NotSet,
        ChangeCodeLabel,
        ChangeShortLabel,
        ChangeLongLabel,
        ChangeMessage,
        ChangeScreenText,
        ChangeErrorMessageText,
        AddNewCode
    }
}
