/*
 * Keeps two older client endpoints under api/ answering: one redirects to the database health
 * check, and the other runs the client update-info query through the command executor and returns
 * its result.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.ClientUpdate.Queries;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers
{
    [ApiController]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/")]
    public class CompatibilityController : ControllerBase
    {
        private readonly ICommandExecutor _commandExecutor;

        public CompatibilityController(ICommandExecutor commandExecutor)
        {
            _commandExecutor = commandExecutor;
        }

        [HttpGet("clientsettings/imported")]
        public IActionResult HandleAsync()
        {
            // Redirect answers 302, so the client follows it to the health endpoint.
            return Redirect("/health/database");
        }

        [HttpGet("clientsettings/updateinfo")]
        public async Task<ActionResult> GetUpdateInfoAsync([FromQuery] GetUpdateInfoForClient query, CancellationToken cancellationToken)
        {
            try
            {
                var result = await ((Task<object>)_commandExecutor.ExecuteTypelessQueryAsync(query, cancellationToken)).ConfigureAwait(false);
                return Ok(result);
            }
            catch (System.Exception e)
            {
                var errorResult = Result.Fail<object>(e, "Failed handling query");
                // Any failure, including one from the query handler, answers 400 with the error
                // wrapped as a query result DTO.
                return BadRequest(errorResult.ToQueryResultDto());
            }
        }
    }
}
