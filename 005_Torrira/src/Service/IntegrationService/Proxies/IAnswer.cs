/*
 * Describes one answer to a variable, holding matrices that hold mentions.
 */
using System.Collections.Generic;

namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IAnswer
    {
        int VariableId { get; }
        string VariableName { get; }
        IEnumerable<IMatrix> Matrices { get; }
    }
}
