/*
 * Exposes a nullable FieldListTypeEnum on commands, so a command can leave the list type unset.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

public interface IFieldListType : ICommand
{
    FieldListTypeEnum? FieldListType { get; set; }
}
