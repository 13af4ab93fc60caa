// Stand-in for the directory server's client library (the server can't be had here): the page
// kinds of items (an item's fields are kept per page kind).
namespace DirectoryServer
{
    public static class PageType
    {
        public const uint Company = 10001;
        public const uint User = 10002;
        public const uint Project = 10004;
        public const uint A4Module = 10005;
        public const uint CustomForm = 10006;
    }
}
