using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;

[EntityInformation(Name = "ChartsTemplates")]
public record GetChartTemplatesQuery : ISubscribableSingleQuery<ChartsTemplateDto>
{
    public Guid ChartTemplateId { get; set; }
}

/// <summary>
/// The templates of one data view type, sorted by name; a blank Filter matches every name.
/// </summary>
[EntityInformation(Name = "ChartsTemplates")]
public record ListChartsTemplatesQuery : IListQuery<ChartsTemplateDto>
{
    public string? Filter { get; set; }

    public DataViewTypeDto TypeFilter { get; set; }

    public IQuery CreateSingleQuery(Guid id) => new GetChartTemplatesQuery { ChartTemplateId = id };

    public Guid GetIdForModel(ChartsTemplateDto model) => model.Id;
}
