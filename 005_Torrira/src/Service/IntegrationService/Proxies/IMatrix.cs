/*
 * Groups an answer's mentions under an index within IAnswer.Matrices.
 */
using System.Collections.Generic;

namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IMatrix
    {
        int Index { get; }
        IEnumerable<IMention> Mentions { get; }
    }
}
