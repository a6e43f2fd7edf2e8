/*
 * Request data for moving experiment scripts up, matching the move-down command field for field.
 */
using System;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    [EntityInformation(Name = "Experiment")]
    public class MoveExperimentScriptUpCommand : BaseCommand
    {
        public Guid? ExperimentId { get; init; }
        public Guid? ExperimentCellGroupId { get; init; }

        /// <summary>
        /// Must be set at creation; nothing here rejects an empty array.
        /// </summary>
        public required Guid[] ExperimentScriptIds { get; init; }
    }
}
