/*
 * Pairs a subscribable single query, which takes test cells with their builds, with a result
 * record that returns the matching script executions as an array.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "TestCell")]
public record GetScriptExecutionsForTestCellBuildsQuery : ISubscribableSingleQuery<GetScriptExecutionsForTestCellBuildsResult>
{
    /// <summary>
    /// The test cells to find executions
    /// </summary>
    public required TestCellBuildsForTestCellDto[] Cells {get; set;}

    /// <summary>
    /// Returns true for every query context, so no context is filtered out.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;
}

public record GetScriptExecutionsForTestCellBuildsResult:IServerDto
{
    public required TestCellScriptExecutionDto[] Executions {get;set;}
}
