/*
 * This Razor page model loads the acquisition list for the cell group named by id. It renders the
 * list, or answers 404 when the query returns none.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace SollaRix.Server.Pages
{
    public partial class AcquisitionListPage : PageModel
    {
        public AcquisitionList? AcquisitionList { get; set; }


        public async Task<IActionResult> OnGetAsync(Guid cellGroupId)
        {
            ViewData["Title"] = "Acquisition list";

            CellGroupId = cellGroupId;
            // The query is cancelled through RequestAborted if the client disconnects.
            AcquisitionList = await _queryHandler.HandleAsync(new GetSingleQuery { ResponseId = cellGroupId }, HttpContext.RequestAborted).ConfigureAwait(true);
            if (AcquisitionList is null)
            {
                // The body text joins the numeric status constant with the enum name, giving "404
                // NotFound".
                return NotFound($"{StatusCodes.Status404NotFound} {System.Net.HttpStatusCode.NotFound}");
            }

            return Page();
        }
    }
}
