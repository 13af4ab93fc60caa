/*
 * Managed declarations for the Windows Search word-breaking COM interfaces. A caller initializes
 * an IWordBreaker, then passes BreakText a TEXT_SOURCE describing the text together with sinks.
 * The breaker reads characters from the source buffer and asks for more through its fill callback.
 * It reports each word, alternative word and break to the IWordSink, and phrases to the
 * IPhraseSink. Each interface GUID and method order must match the native definitions, or calls
 * land on the wrong slot.
 */
using System;
using System.Runtime.InteropServices;

namespace Torrira.Data.OpenEnd
{
    #region Interop Mapping

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("D53552C8-77E3-101A-B552-08002B33B0E6")]

    public interface IWordBreaker
    {
        /// <summary>
        /// fQuery selects query-time rather than index-time breaking; maxTokenSize caps the
        /// characters per emitted token; and pfLicense reports whether GetLicenseToUse must be
        /// consulted.
        /// </summary>
        void Init([MarshalAs(UnmanagedType.Bool), In]bool fQuery, [MarshalAs(UnmanagedType.U4), In]int maxTokenSize, [MarshalAs(UnmanagedType.Bool), Out]out bool pfLicense);
        /// <summary>
        /// The source is passed by ref so the breaker can advance iCur and call the fill callback.
        /// Words go to the word sink and phrases to the phrase sink, both for the duration of this
        /// call.
        /// </summary>
        void BreakText([MarshalAs(UnmanagedType.Struct, SizeConst = 16), In]ref TEXT_SOURCE pTextSource, [MarshalAs(UnmanagedType.Interface), In]IWordSink pWordSink, [MarshalAs(UnmanagedType.Interface), In]IPhraseSink pPhraseSink);
        void GetLicenseToUse([MarshalAs(UnmanagedType.LPWStr), Out]out string ppwcsLicense);

    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("CC907054-C058-101A-B554-08002B33B0E6")]
    public interface IWordSink
    {
        /// <summary>
        /// cwc characters of pwcInBuf form the word; cwcSrcLen and cwcSrcPos locate the span of the
        /// original text it came from, so a normalized word can still point back to its source.
        /// </summary>
        void PutWord([MarshalAs(UnmanagedType.U4), In]int cwc, [MarshalAs(UnmanagedType.LPWStr), In]String pwcInBuf, [MarshalAs(UnmanagedType.U4), In]int cwcSrcLen, [MarshalAs(UnmanagedType.U4), In]int cwcSrcPos);

        void PutAltWord([MarshalAs(UnmanagedType.U4), In]int cwc, [MarshalAs(UnmanagedType.LPWStr), In]String pwcInBuf, [MarshalAs(UnmanagedType.U4), In]int cwcSrcLen, [MarshalAs(UnmanagedType.U4), In]int cwcSrcPos);
        /// <summary>
        /// Alternative forms sent between StartAltPhrase and EndAltPhrase are reported as variants
        /// of the same span rather than as consecutive words.
        /// </summary>
        void StartAltPhrase();

        void EndAltPhrase();

        /// <summary>
        /// Signals a structural break rather than a word.
        /// </summary>
        void PutBreak(WORDREP_BREAK_TYPE breakType);
    }

    /// <summary>
    /// Called by the breaker when it has consumed the buffer up to iEnd. The delegate must stay
    /// reachable from managed code for as long as native code may invoke it, or the garbage
    /// collector can reclaim it while its pointer is still in use.
    /// </summary>
    public delegate uint delFillTextBuffer([MarshalAs(UnmanagedType.Struct, SizeConst = 16), In]ref TEXT_SOURCE pTextSource);

    /// <summary>
    /// Native text source: the unread text is the part of awcBuffer from iCur up to iEnd, and the
    /// callback refills it.
    /// </summary>
    public struct TEXT_SOURCE
    {
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public delFillTextBuffer pfnFillTextBuffer;
        /// <summary>
        /// Marshalled as a pointer to a wide-character string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr, SizeConst = 128)]
        public string awcBuffer;
        [MarshalAs(UnmanagedType.U4, SizeConst = 4)]
        public int iEnd;
        /// <summary>
        /// Position of the next character the breaker will read; once it reaches iEnd, the breaker
        /// asks for more text.
        /// </summary>
        [MarshalAs(UnmanagedType.U4, SizeConst = 4)]
        public int iCur;
    }

    /// <summary>
    /// Members take consecutive values 0 to 3, one per break level from word to chapter.
    /// </summary>
    [Flags]
    public enum WORDREP_BREAK_TYPE
    {
        WORDREP_BREAK_EOW = 0,			// end of word break
        WORDREP_BREAK_EOS,			// end of sentence break
        WORDREP_BREAK_EOP,			// end of paragraph break
        WORDREP_BREAK_EOC			// end of chapter break
    }
    #endregion
}
