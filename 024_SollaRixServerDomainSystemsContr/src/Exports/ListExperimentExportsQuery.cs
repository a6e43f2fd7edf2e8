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
    
    public Guid GetIdForModel(ExperimentExportDto model)
    {
        return model.Id;
    }
}
