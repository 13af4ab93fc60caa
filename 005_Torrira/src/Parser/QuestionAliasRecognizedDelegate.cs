using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Parser
{
    /// <summary>
    /// Asks whether a question alias exists; the handler fills _aliasIsValid.
    /// </summary>
    public delegate void QuestionAliasRecognizedDelegate(VxParser _parser, VxToken _alias, VxExternalRecognition _aliasIsValid);
}
