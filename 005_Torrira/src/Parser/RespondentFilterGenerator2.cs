using System;

namespace Torrira.Parser
{
    /// <summary>
    /// The strata statements for the respondents of one importation wave, the ones the wave
    /// procedure puts in #PrecompiledRespondent (ResRespondent).
    /// </summary>
    [Serializable]
    public class RespondentFilterGenerator2 : RespondentFilterGenerator
    {
        private const string WaveRespondents = "resps.ResRespondent IN (SELECT ResRespondent FROM #PrecompiledRespondent)";

        /// <summary>
        /// Inserts the wave's respondents of the stratum into Stratum.
        /// </summary>
        public string buildStrataQueryForImportationWave(string _condition, ParsingResult _result, int _stratumId, int _quotaId, string _incrementQuestion)
        {
            return InsertIntoStratum(_condition, _result, _stratumId, _quotaId, _incrementQuestion, WaveRespondents);
        }

        /// <summary>
        /// Fills @TempStratum (StrRespondent, IncrementValue) with them, for the caller's MERGE.
        /// </summary>
        public string buildStrataQueryForImportationWave_SQL2008(string _condition, ParsingResult _result, int _stratumId, int _quotaId, string _incrementQuestion)
        {
            return "INSERT INTO @TempStratum (StrRespondent, IncrementValue) " + BuildStrataSelect("resps.ResRespondent, " + Increment(_incrementQuestion), _condition, _result, WaveRespondents);
        }
    }
}
