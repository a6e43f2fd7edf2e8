/*
 * Serves test-cell master data over HTTP under api/masterdata/testcell, sending reads to injected
 * query handlers and writes to injected command handlers. Each action lets ASP.NET Core bind
 * either a query object from the route and query string or a command from the JSON body. It then
 * awaits the matching handler and passes the outcome to the inherited ToActionResult. The
 * controller keeps no state beyond the handlers it receives through its constructor.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Controllers.Filters;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.MaterialContext
{
    [ProducesAttribute("application/json")]
    [Route("api/masterdata/[controller]")]
    public class TestCellController : ControllerBase
    {
        /// <summary>
        /// There is one command handler for each write operation, and the generic argument decides
        /// which command type the container supplies.
        /// </summary>
        private readonly IHandleCommand<CreateTestCell> _createTestCellHandler;
        private readonly IHandleCommand<ChangeTestCellTag> _changeTestCellTagHandler;
        private readonly IHandleCommand<DisassembleTestCell> _disassembleTestCellHandler;
        private readonly IHandleCommand<DeleteTestCell> _deleteTestCellHandler;
        /// <summary>
        /// Of the two paged handlers, this one takes a free filter over test cells, while the next
        /// one takes a query scoped by experiment and cell group.
        /// </summary>
        private readonly IHandlePagedQuery<GetFilteredTestCellQuery, TestCell> _testCellFilteredQuery;
        private readonly IHandlePagedQuery<GetFilteredTestCellsInCellGroupQuery, TestCell> _testCellsByIdsQuery;
        private readonly IHandleSingleQuery<GetSingleQuery, TestCell> _testCellSingleQuery;

        public TestCellController(
            IHandleCommand<CreateTestCell> createTestCellHandler,
            IHandleCommand<ChangeTestCellTag> changeTestCellTagHandler,
            IHandleCommand<DisassembleTestCell> disassembleTestCellHandler,
            IHandleCommand<DeleteTestCell> deleteTestCellHandler,
            IHandlePagedQuery<GetFilteredTestCellQuery, TestCell> testCellFilteredQuery,
            IHandlePagedQuery<GetFilteredTestCellsInCellGroupQuery, TestCell> testCellsByIdsQuery,
            IHandleSingleQuery<GetSingleQuery, TestCell> testCellSingleQuery
        )
        {
            _createTestCellHandler = createTestCellHandler;
            _changeTestCellTagHandler = changeTestCellTagHandler;
            _disassembleTestCellHandler = disassembleTestCellHandler;
            _deleteTestCellHandler = deleteTestCellHandler;
            _testCellFilteredQuery = testCellFilteredQuery;
            _testCellsByIdsQuery = testCellsByIdsQuery;
            _testCellSingleQuery = testCellSingleQuery;
        }

        /// <summary>
        /// Routing picks between the two Get overloads by path: a bare GET lands here, and a GET
        /// with one extra segment lands on the single-item overload below.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<TestCell>))]
        public async Task<IActionResult> Get(GetFilteredTestCellQuery query, CancellationToken token)
        {
            var response = await _testCellFilteredQuery.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// The extra segment binds to the query's ResponseId property, and the response is a single
        /// TestCell rather than a page.
        /// </summary>
        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(TestCell))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            var response = await _testCellSingleQuery.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// Both path ids bind into GetFilteredTestCellsInCellGroupQuery, and the result comes back
        /// as a PagedQueryResponse of TestCell.
        /// </summary>
        [HttpGet("experiment/{ExperimentId}/cellgroup/{CellGroupId}/")]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<TestCell>))]
        public async Task<IActionResult> GetTestCellsByIds(GetFilteredTestCellsInCellGroupQuery query,
          CancellationToken token)
        {
            // ConfigureAwait(false) has no effect on correctness here, because ASP.NET Core has no
            // synchronization context to resume on.
            var response = await _testCellsByIdsQuery.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// Creation uses PUT on the base route, and the whole CreateTestCell command is read from
        /// the JSON body. Unlike the query handlers, the command handlers are called without the
        /// request's cancellation token.
        /// </summary>
        [HttpPut]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateTestCell command)
        {
            var commandResponse = await _createTestCellHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(commandResponse);
        }
        
        /// <summary>
        /// The two POST overloads differ only in their last path segment, testcelltag or
        /// disassemble, which is how routing tells them apart. With [FromBody], the command is read
        /// from the JSON body, not from the AggregateId segment.
        /// </summary>
        [HttpPost("{AggregateId}/testcelltag")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeTestCellTag command)
        {
            var commandResponse = await _changeTestCellTagHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(commandResponse);
        }
        
        [HttpPost("{AggregateId}/disassemble")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] DisassembleTestCell command)
        {
            var commandResponse = await _disassembleTestCellHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(commandResponse);
        }
        
        
        /// <summary>
        /// DELETE also reads its DeleteTestCell command from a JSON body, so a client has to send a
        /// body with the request and cannot rely on the path segment alone.
        /// </summary>
        [HttpDelete("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteTestCell command)
        {
            var commandResponse = await _deleteTestCellHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(commandResponse);
        }
    }
}
