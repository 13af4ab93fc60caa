using System;

namespace Torrira.Parser
{
    /// <summary>
    /// Filled by the recognition callbacks: whether the alias, choice or range is known, and for
    /// an alias its mask and mention count. Recognized starts true, so without a callback all is
    /// accepted.
    /// </summary>
    public class VxExternalRecognition
    {
        public VxExternalRecognition()
        {
            Recognized = true;
        }

        public bool Recognized { get; set; }
        public string QuestionMask { get; set; }
        public int QuestionMaxMention { get; set; }
    }
}
