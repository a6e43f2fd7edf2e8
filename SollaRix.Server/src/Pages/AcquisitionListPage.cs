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

    /// <summary>
    /// The exploded drawing of a PAT cell the printed list shows (base64 PNG body): the file
    /// wwwroot/images/pat-cell-explosion.png when it is installed, else empty (no picture).
    /// </summary>
    public string PatCellExplosionPicture { get; } = System.IO.File.Exists(PatCellExplosionFile)
        ? Convert.ToBase64String(System.IO.File.ReadAllBytes(PatCellExplosionFile))
        : string.Empty;

    private static string PatCellExplosionFile => Path.Combine(AppContext.BaseDirectory, "wwwroot", "images", "pat-cell-explosion.png");
}
