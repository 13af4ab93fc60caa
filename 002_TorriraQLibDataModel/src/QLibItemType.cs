namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Stored numerically. Unknown is 9, apart from the other values.
    /// </summary>
    public enum QLibItemType
    {
        // Folder
        Folder = 0,

        // Question, contains question texts.
        Question = 1,

        // Ordered Collection of choices
        ChoiceList = 2,

        // Javascript file
        JavascriptFile = 3,
        
        // Include file 
        IncludeFile = 4,

        // Unknown type
        Unknown = 9,

        // Search results node of the library tree
        Search = 5,

        // Other names of the same types, as the client spells them
        Group = Folder, JavaScript = JavascriptFile, Javascript = JavascriptFile, JavaScriptFile = JavascriptFile, Include = IncludeFile, Undefined = Unknown
    }
}
