/*
 * Command that creates a cell build with everything the build starts with: the experiment and cell
 * group it sits in, its test cell, capabilities, electrode weights, electrolyte volume, the
 * material chosen for each cell part, and a build number. Its fields largely mirror
 * CellBuildCreated, which adds a Tags string the command lacks. It implements many small validator
 * component interfaces, one per checked value, alongside CommandBase.
 */
#region

using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

#endregion

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild
{
    /// <summary>
    /// Unlike the other cell-build commands here, the attribute gets a second argument of true.
    /// </summary>
    [BelongsToAggregate(typeof(Aggregate.CellBuildAggregate), true)]
    public class CreateCellBuild : CommandBase, ICellTag, IExperimentId, ICellGroupId, IElectrolyteVolume,
        ITypeName, IElectrode1Weight, IElectrode2Weight, IExperimentCellId, ICellBuildMaterials, ITestCellStateEnum, ITestCellId
    {
        public string CellTag { get; set; }

        /// <summary>
        /// Init-only, so TypeName can be set only while the command is constructed, unlike the
        /// other properties.
        /// </summary>
        public string TypeName { get; init; }

        public Guid ExperimentId { get; set; }

        public Guid CellGroupId { get; set; }
        
        /// <summary>
        /// Nullable here, while CellBuildCreated holds a non-nullable state.
        /// </summary>
        public TestCellStateEnum? TestCellStateEnum { get; set; }
        
        public IList<ITestCellCapability> Capabilities { get; set; }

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
        
        public int BuildNumber { get; set; }
        
        public Guid TestCellId { get; set; }
    }
}
