/*
 * Validates test cell commands with FluentValidation before they are handled. Each command has its
 * own validator class, and each constructor builds its rule set by calling Include on shared field
 * components from the Components namespace, so a field such as the cell group id is checked the
 * same way in every command that carries it. A component is generic over the command type and
 * constrained to an interface exposing that field, as CellGroupId<T> requires ICellGroupId, so a
 * component can only be included for commands implementing the matching interface. Validators with
 * empty constructors add no field rules of their own.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment
{
    /// <summary>
    /// Checks the group and experiment ids, the cell tag and the test cell hash; unlike
    /// AddTestCellToCellGroupValidator, no weight, volume or material rules apply here.
    /// </summary>
    public class AddTestCellAsAvailableValidator : CommandValidator<AddTestCellAsAvailable>
    {
        public AddTestCellAsAvailableValidator()
        {
            Include(new CellGroupId<AddTestCellAsAvailable>());
            Include(new ExperimentId<AddTestCellAsAvailable>());
            Include(new CellTag<AddTestCellAsAvailable>());
            Include(new TestCellHash<AddTestCellAsAvailable>());
        }
    }

    /// <summary>
    /// Covers the full cell definition: the same components as
    /// CreateTestCellInExperimentInternalValidator (ids, tag, both electrode weights, electrolyte
    /// volume and the material list) plus ExperimentCellId.
    /// </summary>
    public class AddTestCellToCellGroupValidator : CommandValidator<AddTestCellToCellGroup>
    {
        public AddTestCellToCellGroupValidator()
        {
            Include(new CellGroupId<AddTestCellToCellGroup>());
            Include(new ExperimentCellId<AddTestCellToCellGroup>());
            Include(new ExperimentId<AddTestCellToCellGroup>());
            Include(new CellTag<AddTestCellToCellGroup>());
            Include(new Electrode1Weight<AddTestCellToCellGroup>());
            Include(new Electrode2Weight<AddTestCellToCellGroup>());
            Include(new ElectrolyteVolume<AddTestCellToCellGroup>());
            Include(new TestCellMaterials<AddTestCellToCellGroup>());
        }
    }

    /// <summary>
    /// Assignment requires the device and channel ids in addition to the cell group, experiment
    /// cell and experiment ids.
    /// </summary>
    public class AssignTestCellValidator : CommandValidator<AssignTestCell>
    {
        public AssignTestCellValidator()
        {
            Include(new DeviceId<AssignTestCell>());
            Include(new ChannelId<AssignTestCell>());
            Include(new CellGroupId<AssignTestCell>());
            Include(new ExperimentCellId<AssignTestCell>());
            Include(new ExperimentId<AssignTestCell>());
        }
    }

    /// <summary>
    /// Only the new volume is checked; the ids of the cell being changed get no rules here.
    /// </summary>
    public class ChangeTestCellElectrolyteVolumeValidator : CommandValidator<ChangeTestCellElectrolyteVolume>
    {
        public ChangeTestCellElectrolyteVolumeValidator()
        {
            Include(new ElectrolyteVolume<ChangeTestCellElectrolyteVolume>());
        }
    }

    /// <summary>
    /// Uses the singular TestCellMaterial component, while the composition, add and create
    /// validators use TestCellMaterials.
    /// </summary>
    public class ChangeTestCellMaterialValidator : CommandValidator<ChangeTestCellMaterial>
    {
        public ChangeTestCellMaterialValidator()
        {
            Include(new TestCellMaterial<ChangeTestCellMaterial>());
        }
    }

    /// <summary>
    /// Checks the volume and the material list together; no identifier rules are included.
    /// </summary>
    public class ChangeTestCellsCompositionValidator : CommandValidator<ChangeTestCellComposition>
    {
        public ChangeTestCellsCompositionValidator()
        {
            Include(new ElectrolyteVolume<ChangeTestCellComposition>());
            Include(new TestCellMaterials<ChangeTestCellComposition>());
        }
    }

    /// <summary>
    /// Same component set as AddTestCellToCellGroupValidator except ExperimentCellId.
    /// </summary>
    public class CreateTestCellInExperimentInternalValidator : CommandValidator<CreateTestCellInExperimentInternal>
    {
        public CreateTestCellInExperimentInternalValidator()
        {
            Include(new CellGroupId<CreateTestCellInExperimentInternal>());
            Include(new CellTag<CreateTestCellInExperimentInternal>());
            Include(new Electrode1Weight<CreateTestCellInExperimentInternal>());
            Include(new Electrode2Weight<CreateTestCellInExperimentInternal>());
            Include(new ElectrolyteVolume<CreateTestCellInExperimentInternal>());
            Include(new ExperimentId<CreateTestCellInExperimentInternal>());
            Include(new TestCellMaterials<CreateTestCellInExperimentInternal>());
        }
    }

    /// <summary>
    /// Derives from ValidatorBase, the base the components use, rather than CommandValidator, and
    /// checks the experiment and cell group ids with the new first electrode weight.
    /// </summary>
    public class Electrode1WeightValidator : ValidatorBase<ChangeTestCellElectrode1Weight>
    {
        public Electrode1WeightValidator()
        {
            Include(new ExperimentId<ChangeTestCellElectrode1Weight>());
            Include(new CellGroupId<ChangeTestCellElectrode1Weight>());
            Include(new Electrode1Weight<ChangeTestCellElectrode1Weight>());
        }
    }

    /// <summary>
    /// Same structure as Electrode1WeightValidator, using the Electrode2Weight component for the
    /// second electrode.
    /// </summary>
    public class Electrode2WeightValidator : ValidatorBase<ChangeTestCellElectrode2Weight>
    {
        public Electrode2WeightValidator()
        {
            Include(new ExperimentId<ChangeTestCellElectrode2Weight>());
            Include(new CellGroupId<ChangeTestCellElectrode2Weight>());
            Include(new Electrode2Weight<ChangeTestCellElectrode2Weight>());
        }
    }

    /// <summary>
    /// Finishing a change in the number of cells requires only the experiment and cell group ids.
    /// </summary>
    public class FinishChangeNumberOfCellsValidator : CommandValidator<FinishChangeNumberOfCells>
    {
        public FinishChangeNumberOfCellsValidator()
        {
            Include(new ExperimentId<FinishChangeNumberOfCells>());
            Include(new CellGroupId<FinishChangeNumberOfCells>());
        }
    }

    /// <summary>
    /// Same two id rules as FinishChangeNumberOfCellsValidator, applied to finishing cell group
    /// creation.
    /// </summary>
    public class FinishCreateCellGroupValidator : CommandValidator<FinishCreateCellGroup>
    {
        public FinishCreateCellGroupValidator()
        {
            Include(new ExperimentId<FinishCreateCellGroup>());
            Include(new CellGroupId<FinishCreateCellGroup>());
        }
    }

    /// <summary>
    /// Removal from the available cells checks only the two ids, without the tag or hash required
    /// when adding.
    /// </summary>
    public class RemoveTestCellAsAvailableValidator : CommandValidator<RemoveTestCellAsAvailable>
    {
        public RemoveTestCellAsAvailableValidator()
        {
            Include(new CellGroupId<RemoveTestCellAsAvailable>());
            Include(new ExperimentId<RemoveTestCellAsAvailable>());
        }
    }

    /// <summary>
    /// Includes no components, so only rules supplied by CommandValidator, if any, apply.
    /// </summary>
    public class RemoveTestCellAssignmentValidator : CommandValidator<RemoveTestCellAssignment>
    {
        public RemoveTestCellAssignmentValidator()
        {
        }
    }

    public class RemoveTestCellFromCellGroupValidator : CommandValidator<RemoveTestCellFromCellGroup>
    {
        public RemoveTestCellFromCellGroupValidator()
        {
            Include(new CellGroupId<RemoveTestCellFromCellGroup>());
            Include(new ExperimentCellId<RemoveTestCellFromCellGroup>());
            Include(new ExperimentId<RemoveTestCellFromCellGroup>());
        }
    }

    /// <summary>
    /// Like the other rename validators below, includes no components of its own.
    /// </summary>
    public class TestCellRenameCellGroupValidator : CommandValidator<TestCellRenameCellGroup>
    {
        public TestCellRenameCellGroupValidator()
        {
        }
    }

    public class TestCellRenameExperimentValidator : CommandValidator<TestCellRenameExperiment>
    {
        public TestCellRenameExperimentValidator()
        {
        }
    }

    public class TestCellRenameReusableCellAvailableCellGroupValidator : CommandValidator<TestCellRenameAvailableCellGroup>
    {
        public TestCellRenameReusableCellAvailableCellGroupValidator()
        {
        }
    }

    public class TestCellRenameReusableCellAvailableExperimentValidator : CommandValidator<TestCellRenameAvailableExperiment>
    {
        public TestCellRenameReusableCellAvailableExperimentValidator()
        {
        }
    }

    /// <summary>
    /// Start and stop validators include no components of their own.
    /// </summary>
    public class TestCellStartExperimentValidator : CommandValidator<TestCellStartExperiment>
    {
        public TestCellStartExperimentValidator()
        {
        }
    }

    public class TestCellStopExperimentValidator : CommandValidator<TestCellStopExperiment>
    {
        public TestCellStopExperimentValidator()
        {
        }
    }
}


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class CellGroupId<T> : ValidatorBase<T> where T : ICellGroupId
    {
        public CellGroupId()
        {
            // Fails when the id is null or equals Guid.Empty; for example a command whose
            // CellGroupId is default(Guid) is rejected, while one carrying Guid.NewGuid() passes
            // this rule.
            RuleFor(item => item.CellGroupId).NotNull().NotEqual(Guid.Empty).BuildWithError();
        }
    }
}
