using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace SollaRix.Server.Pages;

public partial class AcquisitionListPage : PageModel
{
    private readonly IHandleSingleQuery<GetSingleQuery, AcquisitionList> _queryHandler;

    /// <summary>
    /// The query handler is supplied by the caller rather than created here; the page keeps it for
    /// its lifetime.
    /// </summary>
    public AcquisitionListPage(IHandleSingleQuery<GetSingleQuery, AcquisitionList> queryHandler)
    {
        _queryHandler = queryHandler;
    }

    /// <summary>
    /// Chosen group of cells whose acquisition list the page shows.
    /// </summary>
    public Guid CellGroupId { get; set; }
}
