namespace SollaRix.Server.Commands.Validations;

/// <summary>
/// Marks the object a <see cref="ContextAbstractValidator{T, TContext}"/> gets next to the entity
/// it validates, holding what its rules need to look up.
/// </summary>
public interface IValidationContext;
