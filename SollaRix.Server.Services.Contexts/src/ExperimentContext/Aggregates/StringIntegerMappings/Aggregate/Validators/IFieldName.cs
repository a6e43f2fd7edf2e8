/*
 * Exposes a read-write FieldName string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate.Validators;

public interface IFieldName : ICommand
{
     string FieldName { get; set; }
}
