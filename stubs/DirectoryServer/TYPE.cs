// Stand-in for the directory server's client library (the server can't be had here): page kinds
// of the modules of a project.
namespace DirectoryServer
{
    public enum TYPE : uint
    {
        SURVEY = 10101,
        CATI = 10102,
        ANALYSIS = 10103,
        DATAENTRY = 10104
    }
}
