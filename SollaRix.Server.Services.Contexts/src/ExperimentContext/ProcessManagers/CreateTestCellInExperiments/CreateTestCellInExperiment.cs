/*
 * Carries the caller's input for adding a test cell to an experiment's cell group.
 * CreateTestCellInExperimentManager validates it, looks up the experiment and cell group names by
 * ExperimentId and CellGroupId, and copies all seven of its own properties unchanged into an
 * internal command, together with the inherited AggregateId and CorrelationId.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments.Validators;
using Microsoft.Extensions.Logging;
using FluentValidation.Results;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments
{
    
    /// <summary>
    /// Request to register a test cell in a cell group of an experiment, with a tag, optional
    /// EEPROM content and the two electrode weights.
    /// </summary>
    public class CreateTestCellInExperiment : CommandBase, IExperimentId, ICellGroupId, IExperimentCellId,
        ICreateTestCellInExperimentCellTag, IElectrode1Weight, IElectrode2Weight
    {
        /// <summary>
        /// The manager finds the experiment by matching this value against ResponseId in the
        /// experiment read model with Single, so it must match exactly one experiment there.
        /// </summary>
        public Guid ExperimentId { get; set; }
        /// <summary>
        /// Resolved the same way as ExperimentId, against the cell group read model, and must match
        /// exactly one cell group.
        /// </summary>
        public Guid CellGroupId { get; set; }
        /// <summary>
        /// The manager does no lookup on this id and forwards it to the internal command as given.
        /// </summary>
        public Guid ExperimentCellId { get; set; }
        /// <summary>
        /// Init-only, so it can be set only while the command is being constructed.
        /// </summary>
        public string? EepromContent { get; init; }
        /// <summary>
        /// Nullable; the manager forwards it as given, null included, and applies no default.
        /// </summary>
        public string? CellTag { get; set; }
        /// <summary>
        /// Electrode1Weight and Electrode2Weight pass to the internal command as given; the manager
        /// does no arithmetic on them.
        /// </summary>
        public decimal Electrode1Weight { get; set; }
        public decimal Electrode2Weight { get; set; }
    }

}
