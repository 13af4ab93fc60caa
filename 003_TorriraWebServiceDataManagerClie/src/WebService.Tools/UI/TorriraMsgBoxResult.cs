namespace Torrira.WebService.Tools.UI
{
    /// <summary>
    /// Buttons of the TorriraMessageBox.
    /// </summary>
    public enum TorriraMsgBoxResult
    {
        Yes,
        YesToAll,
        No,
        NoToAll
    }
}
