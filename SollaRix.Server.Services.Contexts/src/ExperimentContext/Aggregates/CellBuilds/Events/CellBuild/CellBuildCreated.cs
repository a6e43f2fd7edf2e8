/*
 * Event recording that a cell build was created, holding the build's full starting data. This
 * covers the experiment and cell group it belongs to, its test cell, capabilities, state,
 * electrode weights, electrolyte volume, per-part materials and build number. It mirrors
 * CreateCellBuild's fields.
 */
#region

using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

#endregion

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild
{
    public class CellBuildCreated : EventBase
    {
        public string CellTag { get; set; }

        public string TypeName { get; set; }

        public Guid ExperimentId { get; set; }

        public Guid CellGroupId { get; set; }

        public IList<ITestCellCapability> Capabilities { get; set; }

        /// <summary>
        /// Non-nullable, unlike the command's nullable state, so the event always records a
        /// concrete state value.
        /// </summary>
        public TestCellStateEnum TestCellStateEnum { get; set; }

        public decimal Electrode1Weight { get; set; }

        public decimal Electrode2Weight { get; set; }

        public decimal ElectrolyteVolume { get; set; }

        public string ExperimentName { get; set; }

        public string CellGroupName { get; set; }

        public ICellBuildCellsMaterial Electrode1Material { get; set; }

        public ICellBuildCellsMaterial Electrode2Material { get; set; }

        public ICellBuildCellsMaterial ElectrolyteMaterial { get; set; }

        public ICellBuildCellsMaterial InsulationSleeveMaterial { get; set; }

        public ICellBuildCellsMaterial LowerPlungerMaterial { get; set; }

        public ICellBuildCellsMaterial SealingRingMaterial { get; set; }

        public ICellBuildCellsMaterial UpperPlungerMaterial { get; set; }

        public Guid ExperimentCellId { get; set; }

        /// <summary>
        /// A single string with no counterpart in CreateCellBuild, separate from CellTag.
        /// </summary>
        public string Tags { get; set; }

        public int BuildNumber { get; set; }

        public Guid TestCellId { get; set; }
    }
}
