/*
 * Command that asks a cell build to start an experiment, carrying the experiment, cell group and
 * experiment cell ids plus display names. The attribute marks it as belonging to
 * CellBuildAggregate, and it implements the id interfaces from the validator components namespace.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild
{
    [BelongsToAggregate(typeof(Aggregate.CellBuildAggregate))]
    public class CellBuildStartExperiment : CommandBase, ICellGroupId, IExperimentCellId, IExperimentId
    {
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public string ExperimentName { get; set; }
        public string CellGroupName { get; set; }
    }
}
