namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Status of a directory item (project or questionnaire) as the questionnaire server reports it.
    /// </summary>
    public enum QLibItemStatus
    {
        None = 0,
        Wip = 1,
        Test = 2,
        Approved = 3
    }
}
