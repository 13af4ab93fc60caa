// Stand-in for the directory server's client library (the server can't be had here): the item
// types (the Type of an item in the directory file); KIND_TEMPLATE_PROJECT is a page kind.
namespace DirectoryServer
{
    public enum KIND : uint
    {
        KIND_CONTEXT = 1,
        KIND_PROJECT = 2,
        KIND_ROOT = 3,
        KIND_USER = 4,
        KIND_USERS_CTNR = 5,
        KIND_MACHINE = 7,
        KIND_MACHINE_CTNR = 8,
        KIND_SCHEDULE = 9,
        KIND_SCHEDULE_CTNR = 10,
        KIND_SYSTEM_CONFIG_CTNR = 11,
        KIND_STORE = 12,
        KIND_QUESTIONNAIRE = 13,
        KIND_PHONE_TEMPLATE = 14,
        KIND_REPORT = 15,
        KIND_TEMPLATE_PROJECT = 18
    }
}
