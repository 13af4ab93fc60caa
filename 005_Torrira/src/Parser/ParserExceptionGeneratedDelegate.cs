using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Parser
{
    /// <summary>
    /// A syntax error; parsing stops there.
    /// </summary>
    public delegate void ParserExceptionGeneratedDelegate(VxParser _parser, RecognitionExceptionWrapper _exception);
}
