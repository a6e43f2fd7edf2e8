/*
 * Request data for setting the start temperature of experiment scripts within one cell group of an
 * experiment.
 */
using System;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    [EntityInformation(Name = "Experiment")]
    public class SetExperimentScriptStartTemperatureCommand : BaseCommand
    {
        public required Guid ExperimentId { get; init; }
        public required Guid ExperimentCellGroupId { get; init; }

        public required Guid[] ExperimentScriptIds { get; init; }

        /// <summary>
        /// Can be replaced after creation, unlike the identifier properties.
        /// </summary>
        public required SetExperimentScriptStartTemperature Start { get; set; }
    }
}
