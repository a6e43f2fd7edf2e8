namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

/// <summary>
/// Only presence is checked here. The content of the transitions value is not validated.
/// </summary>
public class AcceptableTransitionsEnum<T> : ValidatorBase<T>
    where T : IAcceptableTransitionsEnum
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AcceptableTransitionsEnum{T}"/> class.
    /// </summary>
    public AcceptableTransitionsEnum()
    {
        RuleFor(item => item.AcceptableTestCellTransitions)
            .NotNull().BuildWithError();
    }
}

/// <summary>
/// The error name is built from the electrode, so for example electrode Anode gives "AnodeWeight".
/// This keeps errors for different electrodes apart.
/// </summary>
public class CellElectrodeWeight<T> : ValidatorBase<T>
    where T : ICellElectrodeWeight
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CellElectrodeWeight{T}"/> class.
    /// </summary>
    public CellElectrodeWeight()
    {
        // The lower bound is exclusive, so a weight of 0 fails.
        RuleFor(item => item.Weight)
            .GreaterThan(0)
            .BuildWithError(item => item.Electrode.ToString() + "Weight");

        // The upper bound is inclusive, so 9 passes and anything above fails. The per-electrode
        // Electrode1Weight and Electrode2Weight validators cap at 1 instead.
        RuleFor(item => item.Weight)
            .LessThanOrEqualTo(9)
            .BuildWithError(item => item.Electrode.ToString() + "Weight");
    }
}

public class CellTag<T> : ValidatorBase<T>
    where T : ICellTag
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CellTag{T}"/> class.
    /// </summary>
    public CellTag()
    {
        // NotEmpty rejects null, empty and whitespace-only tags. Length alone would not reject
        // null or whitespace.
        RuleFor(item => item.CellTag)
            .NotEmpty().BuildWithError();

        // Limits a tag to 1 to 500 characters. Exactly 500 passes and 501 fails.
        RuleFor(item => item.CellTag)
            .Length(1, 500).BuildWithError();
    }
}

/// <summary>
/// This variant only requires a tag to be present. It allows empty tags and has no length limit.
/// </summary>
public class CellTagInternal<T> : ValidatorBase<T>
    where T : ICellTagInternal
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CellTagInternal{T}"/> class.
    /// </summary>
    public CellTagInternal()
    {
        RuleFor(item => item.CellTag)
            .NotNull().BuildWithError();
    }
}

public class Electrode1Weight<T> : ValidatorBase<T>
    where T : IElectrode1Weight
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Electrode1Weight{T}"/> class.
    /// </summary>
    public Electrode1Weight()
    {
        // The weight must lie in (0, 1]: 0 fails and 1 passes.
        RuleFor(item => item.Electrode1Weight)
            .GreaterThan(0).BuildWithError();

        RuleFor(item => item.Electrode1Weight)
            .LessThanOrEqualTo(1).BuildWithError();
    }
}

public class Electrode2Weight<T> : ValidatorBase<T>
    where T : IElectrode2Weight
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Electrode2Weight{T}"/> class.
    /// </summary>
    public Electrode2Weight()
    {
        // Same (0, 1] range as Electrode1Weight.
        RuleFor(item => item.Electrode2Weight)
            .GreaterThan(0).BuildWithError();

        RuleFor(item => item.Electrode2Weight)
            .LessThanOrEqualTo(1).BuildWithError();
    }
}

public class ExperimentCellId<T> : ValidatorBase<T>
    where T : IExperimentCellId
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExperimentCellId{T}"/> class.
    /// </summary>
    public ExperimentCellId()
    {
        // Rejects both null and Guid.Empty so that an unset cell identifier cannot pass.
        RuleFor(item => item.ExperimentCellId)
            .NotNull().BuildWithError();

        RuleFor(item => item.ExperimentCellId)
            .NotEqual(Guid.Empty).BuildWithError();
    }
}

public class TestCellId<T> : ValidatorBase<T>
    where T : ITestCellId
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TestCellId{T}"/> class.
    /// </summary>
    public TestCellId()
    {
        // Both checks are chained in one rule, unlike the other identifier validators, so they
        // share a single error.
        RuleFor(item => item.TestCellId).NotNull()
            .NotEqual(Guid.Empty).BuildWithError();
    }
}

public class TestCellStateEnum<T> : ValidatorBase<T>
    where T : ITestCellStateEnum
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TestCellStateEnum{T}"/> class.
    /// </summary>
    public TestCellStateEnum()
    {
        // Only presence is checked. Whether the value is a defined enum member is not validated.
        RuleFor(item => item.TestCellStateEnum)
            .NotNull().BuildWithError();
    }
}
