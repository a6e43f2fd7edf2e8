using Microsoft.AspNetCore.Mvc;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Controllers;

/// <summary>
/// The base of the server's controllers: turns query and command handler results into answers.
/// </summary>
public abstract class ControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
{
    /// <summary>
    /// A page of a list query is always answered, even when it is empty.
    /// </summary>
    protected IActionResult ToActionResult<TResponse>(PagedQueryResponse<TResponse> response) where TResponse : IResponse
        => Ok(response);

    /// <summary>
    /// A single query answers 404 when nothing matched.
    /// </summary>
    protected IActionResult ToActionResult<TResponse>(TResponse? response)
        => response is null ? NotFound() : Ok(response);

    /// <summary>
    /// A refused command answers 400 with its validation reasons.
    /// </summary>
    protected IActionResult ToActionResult(CommandResult result)
        => result.IsSuccessful ? Ok(result) : BadRequest(result);
}
