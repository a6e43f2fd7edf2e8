using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Measurements.Contract.Templates;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;

namespace SollaRix.Server.Domain.Measurements.Templates;

/// <summary>
/// The charts templates: saved chart sets that data views take over.
/// </summary>
public interface IChartsTemplateService :
    ICommandHandler<CreateOrUpdateChartsTemplateCommand>,
    ICommandHandler<SetAsDefaultChartsTemplateCommand>,
    ICommandHandler<DeleteChartsTemplatesCommand>,
    ISingleQueryHandler<GetChartTemplatesQuery, ChartsTemplateDto>,
    IListQueryHandler<ListChartsTemplatesQuery, ChartsTemplateDto>;
