/*
 * A read-model response describing a named field list of one FieldListTypeEnum kind, and
 * collecting its ExperimentCellGridField entries.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids.ReadModels
{
    public class ExperimentCellGridFieldList : ResponseBase
    {
        /// <summary>
        /// The response id and version number go to ResponseBase.
        /// </summary>
        public ExperimentCellGridFieldList(Guid responseId, long versionNumber, string name, FieldListTypeEnum fieldListType) : base(responseId, versionNumber)
        {
            this.FieldListType = fieldListType;
            // Starts as an empty list so fields can be added without a null check; the public
            // setter can still replace it.
            this.Fields = new List<ExperimentCellGridField>();
            this.Name = name;
        }

        public string Name { get; set; }

        public IList<ExperimentCellGridField> Fields { get; set; }

        public FieldListTypeEnum FieldListType { get; set; }
    }
}
