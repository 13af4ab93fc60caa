using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Parser
{
    /// <summary>
    /// Asks whether a range of choice numbers (#2-#5 or #3) fits the question.
    /// </summary>
    public delegate void QuestionChoiceRangeRecognizedDelegate(VxParser _parser, VxToken _question, VxToken _range, VxExternalRecognition _rangeIsValid);
}
