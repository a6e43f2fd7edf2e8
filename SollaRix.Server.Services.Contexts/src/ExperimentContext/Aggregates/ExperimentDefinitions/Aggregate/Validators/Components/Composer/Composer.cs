namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

/// <summary>
/// Requires a set composer identifier: not null and not Guid.Empty.
/// </summary>
public class ComposerId<T> : ValidatorBase<T>
    where T : IComposerId
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ComposerId{T}"/> class.
    /// </summary>
    public ComposerId()
    {
        RuleFor(item => item.ComposerId)
            .NotNull().BuildWithError();

        RuleFor(item => item.ComposerId)
            .NotEqual(Guid.Empty).BuildWithError();
    }
}

/// <summary>
/// Requires a set graph column identifier: not null and not Guid.Empty.
/// </summary>
public class GraphColumnId<T> : ValidatorBase<T>
    where T : IGraphColumnId
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GraphColumnId{T}"/> class.
    /// </summary>
    public GraphColumnId()
    {
        RuleFor(item => item.GraphColumnId)
            .NotNull().BuildWithError();

        RuleFor(item => item.GraphColumnId)
            .NotEqual(Guid.Empty).BuildWithError();
    }
}

/// <summary>
/// Requires a set script identifier: not null and not Guid.Empty.
/// </summary>
public class ScriptId<T> : ValidatorBase<T>
    where T : IScriptId
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ScriptId{T}"/> class.
    /// </summary>
    public ScriptId()
    {
        RuleFor(item => item.ScriptId)
            .NotNull().BuildWithError();

        RuleFor(item => item.ScriptId)
            .NotEqual(Guid.Empty).BuildWithError();
    }
}

/// <summary>
/// Both the script body and its hash must be present. NotEmpty rejects null, empty and whitespace
/// strings.
/// </summary>
public class UpdateCustomScriptInternal<T> : ValidatorBase<T>
    where T : IUpdateCustomScriptInternal
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateCustomScriptInternal{T}"/> class.
    /// </summary>
    public UpdateCustomScriptInternal()
    {
        RuleFor(item => item.CustomScriptBody)
            .NotEmpty().BuildWithError();

        RuleFor(item => item.CustomScriptHash)
            .NotEmpty().BuildWithError();
    }
}
