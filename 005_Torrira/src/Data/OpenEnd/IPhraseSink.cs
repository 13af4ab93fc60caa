/*
 * Managed declaration of the Windows Search IPhraseSink COM interface, through which a word
 * breaker hands phrases back; the GUID must match the native interface.
 */
using System.Runtime.InteropServices;

namespace Torrira.Data.OpenEnd
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("CC906FF0-C058-101A-B554-08002B33B0E6")]

    public interface IPhraseSink
    {
        /// <summary>
        /// Noun and modifier arrive as separate strings, each with its own wide-character count. In
        /// a ComImport interface, method order must follow the native vtable, so these two must not
        /// be reordered.
        /// </summary>
        void PutSmallPhrase([MarshalAs(UnmanagedType.LPWStr), In] string pwcNoun, [MarshalAs(UnmanagedType.U4), In]int cwcNoun, [MarshalAs(UnmanagedType.LPWStr), In]string pwcModifier, [MarshalAs(UnmanagedType.U4), In]int cwcModifier, [MarshalAs(UnmanagedType.U4), In]int ulAttachmentType);
        void PutPhrase([MarshalAs(UnmanagedType.LPWStr), In]string pwcPhrase, [MarshalAs(UnmanagedType.U4), In]int cwcPhrase);
    }
}
