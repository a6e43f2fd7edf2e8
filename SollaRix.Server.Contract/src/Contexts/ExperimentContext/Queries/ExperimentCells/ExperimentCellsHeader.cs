/*
 * Query response pairing an experiment's name with its list of ExperimentCell entries.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCells
{
    public class ExperimentCellsHeader : ResponseBase
    {
        public ExperimentCellsHeader(Guid responseId, long versionNumber, string experimentName, IList<ExperimentCell> cells)
            : base(responseId, versionNumber)
        {
            ExperimentName = experimentName;
            // The list reference is stored as passed, so later changes to the caller's list also
            // show up here.
            Cells = cells;
        }

        public string ExperimentName { get; set; }
        public IList<ExperimentCell> Cells { get; set; }
    }
}
