/*
 * This Razor page model looks up the picking list for one cell group and renders it. It returns
 * 404 when the query finds no list.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.PickingList;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace SollaRix.Server.Pages
{
    public class PickingListPage : PageModel
    {
        /// <summary>
        /// This single-item query handler is keyed by the cell group id, which is passed as
        /// ResponseId.
        /// </summary>
        private readonly IHandleSingleQuery<GetSingleQuery, PickingList> _queryHandler;

        public Guid CellGroupId { get; set; }
        public PickingList? PickingList { get; set; }

        public PickingListPage(IHandleSingleQuery<GetSingleQuery, PickingList> queryHandler)
        {
            _queryHandler = queryHandler;
        }

        public async Task<IActionResult> OnGetAsync(Guid cellGroupId)
        {
            ViewData["Title"] = "Picking list";

            CellGroupId = cellGroupId;
            // RequestAborted stops the query if the client disconnects.
            PickingList = await _queryHandler.HandleAsync(new GetSingleQuery { ResponseId = cellGroupId }, HttpContext.RequestAborted).ConfigureAwait(true);
            if (PickingList is null)
            {
                // A missing list gives NotFound with the text "404 NotFound", built from the
                // status code constant and the HttpStatusCode name.
                return NotFound($"{StatusCodes.Status404NotFound} {System.Net.HttpStatusCode.NotFound}");
            }

            return Page();
        }
    }
}
