// Stand-in for the directory server's client library (the server can't be had here): a server's
// settings category is the page kind they are kept in.
namespace DirectoryServer
{
    public static class DbConstants
    {
        public enum Category : uint
        {
            TableProcess = 10003
        }

        public enum ItemType : uint
        {
            uUserGroup = 5
        }

        public enum UserGroup : uint
        {
            AllGroups = 0
        }
    }
}
