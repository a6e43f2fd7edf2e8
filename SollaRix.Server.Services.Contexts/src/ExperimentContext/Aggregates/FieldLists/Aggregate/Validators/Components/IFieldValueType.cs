/*
 * Exposes a nullable FieldType from the graph notification contract on commands, so it may be left
 * unset.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

public interface IFieldValueType : ICommand
{
    FieldType? FieldType { get; set; }
}
