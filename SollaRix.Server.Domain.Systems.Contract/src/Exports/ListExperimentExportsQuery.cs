using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Exports;

[EntityInformation(Name = "Exports")]
public record ListExperimentExportsQuery : IListQuery<ExperimentExportDto>
{
    public string Path { get; init; } = string.Empty;

    /// <summary>
    /// Paging stays settable, unlike the init-only filters, so one instance can step through pages.
    /// </summary>
    public int CurrentPage { get; set; }
    public int PageSize { get; set; } = 10;
    public string Filter { get; init; }= string.Empty;
    
    /// <summary>
    /// Exports are only ever notified as list changes, so no single query stands behind an item.
    /// </summary>
    public IQuery CreateSingleQuery(Guid id) => throw new NotSupportedException("Exports have no single query");

    public Guid GetIdForModel(ExperimentExportDto model)
    {
        return model.Id;
    }
}
