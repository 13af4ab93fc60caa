// Stand-in for the directory server's client library (the server can't be had here).
namespace DirectoryServer
{
    public interface IVxWorkStation
    {
        string ComputerName { get; }
        int ProntoId { get; }
        int StationNo { get; }
    }
}
