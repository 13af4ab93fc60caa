/*
 * Byte-valued syntax modes; Normal is 0 and is the default.
 */
namespace Torrira.Business.Acuity
{
    public enum SkipLogicSyntaxType : byte
    {
        Normal = 0,
        Advanced = 1,
    }
}
