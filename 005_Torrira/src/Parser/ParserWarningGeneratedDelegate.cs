using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Parser
{
    /// <summary>
    /// A warning met while parsing; it does not make the equation invalid.
    /// </summary>
    public delegate void ParserWarningGeneratedDelegate(VxParser _parser, string _message);
}
