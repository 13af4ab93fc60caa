/*
 * Concrete classes for Acuity4 answer data, nested as answer, matrices and mentions, plus Json.NET
 * creation converters. Each converter's Create returns a fresh instance of its matching class for
 * the interface type, and Json.NET then fills that instance from the JSON, so properties typed as
 * IAnswer, IMatrix or IMention can be deserialized.
 */
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Torrira.Service.IntegrationService.Proxies.Acuity4DTO
{
    public class Answer : IAnswer
    {
        #region Properties
        public int VariableId { get; set; }
        public string VariableName { get; set; }
        public IEnumerable<IMatrix> Matrices { get; set; }
        #endregion
    }
    public class Matrix : IMatrix
    {
        #region Properties
        public int Index { get; set; }
        public IEnumerable<IMention> Mentions { get; set; }
        #endregion
    }
    public class Mention : IMention
    {
        #region Properties
        public int Index { get; set; }
        public string Value { get; set; }
        public string OpenEnd { get; set; }
        #endregion
    }

    #region acuity answer converterts

    public class AnswerConverter : CustomCreationConverter<IAnswer>
    {
        /// <summary>
        /// objectType is ignored, so whatever type is requested, an Answer is built.
        /// </summary>
        public override IAnswer Create(Type objectType)
        {
            return new Answer();
        }
    }
    public class MatrixConverter : CustomCreationConverter<IMatrix>
    {
        public override IMatrix Create(Type objectType)
        {
            return new Matrix();
        }
    }
    public class MentionConverter : CustomCreationConverter<IMention>
    {
        public override IMention Create(Type objectType)
        {
            return new Mention();
        }
    }

    #endregion
}
