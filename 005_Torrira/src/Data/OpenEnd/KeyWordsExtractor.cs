/*
 * Counts how often each word occurs in a piece of text by running it through a COM word breaker.
 * ExtractKeyWords picks the breaker class from the registry or falls back to an English one, then
 * hands it the whole text in a TEXT_SOURCE. The breaker passes words back through CWordSink, which
 * increments counts in the extractor's own Hashtable. Phrases go to CPhraseSink and are only
 * written to the console. Counts add up across calls until ResetKeywords clears them.
 */
using System;
using Microsoft.Win32;
using System.Collections;
using System.Runtime.InteropServices;
using Torrira.Common.Logging;


namespace Torrira.Data.OpenEnd
{
    public class KeyWordsExtractor
    {
        /// <summary>
        /// Refill callback for the breaker. It never supplies more text, because ExtractKeyWords
        /// puts the whole input in the buffer before breaking starts, and it returns a fixed status
        /// code.
        /// </summary>
        private static uint pfnFillTextBuffer(ref TEXT_SOURCE pTextSource)
        {
            return 0x80041780;
        }

        /// <summary>
        /// Maps each lowercased word to its occurrence count as an int. The same instance is handed
        /// to CWordSink, so results land here directly.
        /// </summary>
        private Hashtable keywords = new Hashtable();
        public void ResetKeywords()
        {
            keywords.Clear();
        }

        public Hashtable Keywords
        {
            get
            {
                return keywords;
            }
        }

        public void ExtractKeyWords(string _text)
        {
            try
            {
                IWordBreaker wb;
                // The breaker's class id is read from the registry; if the key is absent, the
                // built-in English breaker is used instead.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\ContentIndex\Language\English_US");
                if (rk != null)
                {
                    string s = rk.GetValue("WBreakerClass", "").ToString();
                    rk.Close();
                    wb = (IWordBreaker)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(s)));
                }
                else
                    wb = (IWordBreaker)new CWordBreakerEn();

                bool pfLicense = true;

                wb.Init(true, 1000, out pfLicense);

                IWordSink ws = new CWordSink(keywords);
                IPhraseSink ps = new CPhraseSink();
                TEXT_SOURCE ts = new TEXT_SOURCE();
                ts.pfnFillTextBuffer = new delFillTextBuffer(pfnFillTextBuffer);

                // The whole text is one buffer running from position 0 to its length, so the
                // breaker can read all of it without calling the refill callback.
                ts.awcBuffer = _text;
                ts.iCur = 0;
                ts.iEnd = _text.Length;

                wb.BreakText(ref ts, ws, ps);
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so callers still see the failure; any counts
                // added before it stay in Keywords.
                VxLogger.Instance.LogError(String.Format("ExtractKeyWords exception: " + ex.Message));
                throw;
            }

        }
    }

    public class CWordSink : IWordSink
    {
        private Hashtable target;
        public CWordSink(Hashtable _target)
        {
            target = _target;
        }

        public void PutWord(int cwc, string pwcInBuf, int cwcSrcLen, int cwcSrcPos)
        {
            // Only the first cwc characters form the word. Lowercasing merges case variants, so
            // breaking "Cat cat" leaves {"cat": 2}.
            string word = pwcInBuf.Substring(0, cwc).ToLower();
            if (target.ContainsKey(word))
                target[word] = (int)target[word] + 1;
            else
                target.Add(word, 1);

        }

        /// <summary>
        /// Alternate forms are counted like ordinary words, so one source word that has an
        /// alternate can raise two entries.
        /// </summary>
        public void PutAltWord(int cwc, string pwcInBuf, int cwcSrcLen, int cwcSrcPos)
        {
            string word = pwcInBuf.Substring(0, cwc).ToLower();
            if (target.ContainsKey(word))
                target[word] = (int)target[word] + 1;
            else
                target.Add(word, 1);

        }

        public void StartAltPhrase()
        {
        }

        public void EndAltPhrase()
        {
        }

        /// <summary>
        /// Every break type is accepted and ignored; counting does not depend on word or sentence
        /// boundaries.
        /// </summary>
        public void PutBreak(WORDREP_BREAK_TYPE breakType)
        {
            switch (breakType)
            {
                case WORDREP_BREAK_TYPE.WORDREP_BREAK_EOW:
                    break;
                case WORDREP_BREAK_TYPE.WORDREP_BREAK_EOS:
                    break;
                case WORDREP_BREAK_TYPE.WORDREP_BREAK_EOP:
                    break;
                case WORDREP_BREAK_TYPE.WORDREP_BREAK_EOC:
                    break;
            }
        }
    }

    public class CPhraseSink : IPhraseSink
    {
        public void PutSmallPhrase(string pwcNoun, int cwcNoun, string pwcModifier, int cwcModifier, int ulAttachmentType)
        {
            System.Console.WriteLine("PutSmallPhrase: " + pwcNoun.Substring(0, cwcNoun) + " , " + pwcModifier.Substring(0, cwcModifier));
        }

        public void PutPhrase(string pwcPhrase, int cwcPhrase)
        {
            System.Console.WriteLine("PutPhrase: " + pwcPhrase.Substring(0, cwcPhrase));
        }
    }
}
