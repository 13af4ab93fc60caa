namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// The values are stored, so renumbering breaks existing data.
    /// </summary>
    public enum QLibFileType
    {
        // Javascript file
        Javascript = 1,
        
        // Include file 
        Include = 2
    }
}
