/*
 * Exposes the int side of a string-integer mapping on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate.Validators;

public interface IIntegerValue : ICommand
{
    int IntegerValue { get; set; }
}
