/*
 * Event recording that a cell build started an experiment. It carries the same ids and names as
 * CellBuildStartExperiment.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild
{
    public class CellBuildExperimentStarted : EventBase
    {
        public Guid ExperimentId { get; set; }
        
        public Guid CellGroupId { get; set; }
        
        public Guid ExperimentCellId { get; set; }
        
        public string ExperimentName { get; set; }
        
        public string CellGroupName { get; set; }
        
    }
}
