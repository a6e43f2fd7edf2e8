/*
 * Defines the list query for script executions, with a search string, a filter and paging, and
 * turns one execution id into a GetScriptExecutionQuery that loads a single item.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;

[EntityInformation(Name = "ScriptExecution")]
public record ListScriptExecutionsQuery : IListQuery<ScriptExecutionDto>
{
    public string SearchString { get; set; }
    public bool CalculateTotalCount { get; set; }

    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetScriptExecutionQuery()
        {
            ScriptExecutionId = id,
        };
    }

    /// <summary>
    /// Both IsInterestedIn overloads return true for any context or patch passed in.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
        => true;

    public Guid GetIdForModel(ScriptExecutionDto model)
        => model.Id;

    public bool IsInterestedIn(IPatch patch)
        => true;

    public Page Page { get; set; } = Page.Default;
    public string Filter { get; set; } = string.Empty;
}
