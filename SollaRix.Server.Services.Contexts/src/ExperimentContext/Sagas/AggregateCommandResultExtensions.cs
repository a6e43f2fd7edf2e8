using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas;

/// <summary>
/// The result of an aggregate that a saga built and saved itself, built as the server's command
/// handler builds it for a command.
/// </summary>
public static class AggregateCommandResultExtensions
{
    public static CommandResult ToCommandResult(this AggregateBase aggregate) => new()
    {
        AggregateId = aggregate.Id,
        VersionNumber = aggregate.VersionNumber,
        IsSuccessful = aggregate.ForceSuccessful ? aggregate.IsValid : aggregate.IsPersisted,
        ValidationResults = aggregate.ValidationResult
            .Concat(aggregate.Exceptions.Select(exception => exception.ToValidationFailure().ToValidationResult()))
            .ToList()
    };
}
