/*
 * A command that carries the ids of an experiment, script, cell and composer together with the
 * chosen graph column.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.SelectGraphColumnTemplate
{
    public class SelectGraphColumnTemplate : CommandBase
    {
        public Guid ExperimentId { get; set; }
        public Guid ScriptId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public Guid ComposerId { get; set; }
        public GraphColumnInfo GraphColumnInfo { get; set; } = new GraphColumnInfo();
        /// <summary>
        /// Both collections start empty rather than null, so readers can enumerate them without a
        /// null check.
        /// </summary>
        public Dictionary<Guid, StartedMeasurementInfo> StartedMeasurements { get; set; } = new();
    }
}
