/*
 * Request data for moving experiment scripts down; the type holds identifiers only and has no
 * behavior.
 */
using System;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    [EntityInformation(Name = "Experiment")]
    public class MoveExperimentScriptDownCommand : BaseCommand
    {
        /// <summary>
        /// Either scope id may be left null.
        /// </summary>
        public Guid? ExperimentId { get; init; }
        public Guid? ExperimentCellGroupId { get; init; }

        public required Guid[] ExperimentScriptIds { get; init; }
    }
}
