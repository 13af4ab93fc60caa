// Stand-in for the Windows English word breaker (the COM class behind WBreakerClass of
// English_US), which this system doesn't have: it breaks text into words, a word being letters
// and digits with an apostrophe or hyphen inside (don't, e-mail), and marks the end of each
// sentence. It returns nothing but what the text holds.
using System;

namespace Torrira.Data.OpenEnd
{
    public class CWordBreakerEn : IWordBreaker
    {
        /// <summary>
        /// What the text source's fill function returns when there is no more text.
        /// </summary>
        private const uint WBREAK_E_END_OF_TEXT = 0x80041780;

        private int m_maxTokenSize = 1000;

        public void Init(bool fQuery, int maxTokenSize, out bool pfLicense)
        {
            m_maxTokenSize = maxTokenSize > 0 ? maxTokenSize : m_maxTokenSize;
            pfLicense = false;
        }

        /// <summary>
        /// Hands every word of the source to pWordSink (cut to the maximum token size), then asks
        /// the source for more text until it says there is none. A word cut by the end of a buffer
        /// is continued in the next one.
        /// </summary>
        public void BreakText(ref TEXT_SOURCE pTextSource, IWordSink pWordSink, IPhraseSink pPhraseSink)
        {
            string pending = "";
            int pendingStart = 0, offset = 0;
            while (true)
            {
                string text = pTextSource.awcBuffer ?? "";
                for (int i = pTextSource.iCur; i < pTextSource.iEnd && i < text.Length; i++)
                {
                    char c = text[i];
                    bool inner = (c == '\'' || c == '-') && pending.Length > 0 && i + 1 < text.Length && char.IsLetterOrDigit(text[i + 1]);
                    if (char.IsLetterOrDigit(c) || inner)
                    {
                        if (pending.Length == 0)
                            pendingStart = offset + i;
                        pending += c;
                        continue;
                    }
                    PutWord(pWordSink, ref pending, pendingStart);
                    if (c == '.' || c == '!' || c == '?')
                        pWordSink.PutBreak(WORDREP_BREAK_TYPE.WORDREP_BREAK_EOS);
                }
                offset += pTextSource.iEnd;
                pTextSource.iCur = pTextSource.iEnd;
                if (pTextSource.pfnFillTextBuffer == null || pTextSource.pfnFillTextBuffer(ref pTextSource) == WBREAK_E_END_OF_TEXT)
                    break;
            }
            PutWord(pWordSink, ref pending, pendingStart);
        }

        private void PutWord(IWordSink _sink, ref string _word, int _start)
        {
            if (_word.Length == 0)
                return;
            string word = _word.Length > m_maxTokenSize ? _word.Substring(0, m_maxTokenSize) : _word;
            _sink.PutWord(word.Length, word, _word.Length, _start);
            _word = "";
        }

        public void GetLicenseToUse(out string ppwcsLicense)
        {
            ppwcsLicense = "";
        }
    }
}
