/*
 * Bit flags for extraction; the combined members OR single bits, so ReplaceAll is 1|4|8 = 13, and
 * each combined mode includes AppendVariables.
 */
using System;

namespace Torrira.Business.Enums
{
    [Flags]
    public enum MarketSightExtractionType
    {
        AppendVariables = 1,
        AppendCases = 2,
        ReplaceCases = 4,
        ReplaceDataset = 8,
        AppendBoth = AppendVariables | AppendCases,
        ReplaceBoth = AppendVariables | ReplaceCases,
        ReplaceAll = AppendVariables | ReplaceCases | ReplaceDataset
    }
}
