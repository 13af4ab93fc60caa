/*
 * Byte-valued exit targets; CallingQuestion is 0 and is the default.
 */
namespace Torrira.Business.Acuity
{
    public enum ShortcutExitToType : byte
    {
        CallingQuestion = 0,
        NextQuestion = 1,
    }
}
