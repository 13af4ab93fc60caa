using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Parser
{
    /// <summary>
    /// Asks whether a choice code belongs to the question.
    /// </summary>
    public delegate void QuestionChoiceRecognizedDelegate(VxParser _parser, VxToken _question, VxToken _choice, VxExternalRecognition _choiceIsValid);
}
