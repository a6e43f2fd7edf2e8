/*
 * Request data for removing test cells from a cell group within an experiment.
 */
using System;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    [EntityInformation(Name = "Experiment")]
    public class RemoveExperimentCellCommand : BaseCommand
    {
        public required Guid ExperimentId { get; init; }
        public required Guid ExperimentCellGroupId { get; init; }

        /// <summary>
        /// Unlike the ids above, this array can be replaced after creation.
        /// </summary>
        public required Guid[] TestCellIds { get; set; }
    }
}
