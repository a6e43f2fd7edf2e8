/*
 * Command routed to the script aggregate by its BelongsToAggregate attribute, carrying a
 * FileListId that it exposes through the IFileListId validator component interface.
 */
using System;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

[BelongsToAggregate(typeof(Aggregate.ScriptAggregate))]
public class AddFieldList : CommandBase, IFileListId
{
    public Guid FileListId { get; set; }
}
