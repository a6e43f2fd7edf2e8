/*
 * Serves the main window's tree view at GET api/MainWindowTreeView. It passes a bound
 * GetNoSingleQuery and the request's CancellationToken to one injected single-query handler and
 * returns ToActionResult of its answer.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.MainWindowTreeView;
using Microsoft.AspNetCore.Mvc;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Controllers.SystemContext
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class MainWindowTreeViewController : ControllerBase
    {
        private readonly IHandleSingleQuery<GetNoSingleQuery, MainWindowTreeView> _treeViewQuery;

        public MainWindowTreeViewController(IHandleSingleQuery<GetNoSingleQuery, MainWindowTreeView> treeViewQuery)
        {
            _treeViewQuery = treeViewQuery;
        }

        /// <summary>
        /// The route has no id segment, so GetNoSingleQuery can only be filled from query-string or
        /// form values whose names match its properties.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(MainWindowTreeView))]
        public async Task<IActionResult> Get(GetNoSingleQuery query, CancellationToken token)
        {
            var response = await _treeViewQuery.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }
    }
}
