using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Parser
{
    /// <summary>
    /// An error met while parsing, such as an unknown alias.
    /// </summary>
    public delegate void ParserErrorGeneratedDelegate(VxParser _parser, string _message);
}
