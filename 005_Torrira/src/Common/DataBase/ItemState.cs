namespace Torrira.Common.DataBase
{
    /// <summary>
    /// State of a directory item, with the values of the directory server's item states.
    /// </summary>
    public enum ItemState
    {
        Active = 0
    }
}
