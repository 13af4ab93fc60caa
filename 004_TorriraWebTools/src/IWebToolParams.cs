namespace Torrira.WebTools
{
    /// <summary>
    /// Per-use values of a tool, created by the tool itself and handed back to its GetHTML.
    /// </summary>
    public interface IWebToolParams
    {
    }
}
