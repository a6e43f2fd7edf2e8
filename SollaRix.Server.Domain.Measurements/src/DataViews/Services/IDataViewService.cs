/*
 * Declares the data view service. It handles commands that create or update charts and sources,
 * delete views or charts, duplicate charts, update slot styles and apply a template to charts. It
 * also answers queries that list data views, get one, or resolve an execution's single-cell view.
 * Other methods create default and group data views for new script executions, delete views by
 * execution and load views for several executions.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements.DataViews.Services;

public interface IDataViewService :
    ICommandHandler<CreateOrUpdateDataViewChartCommand>,
    ICommandHandler<CreateOrUpdateDataViewSourceCommand>,
    ICommandHandler<DeleteDataViewsCommand>,
    ICommandHandler<DataViewChartsDeleteCommand>,
    ICommandHandler<DataViewChartDuplicateCommand>,
    ICommandHandler<UpdateDataViewSlotStylesCommand>,
    IListQueryHandler<ListDataViewsQuery, DataViewDto>,
    ISingleQueryHandler<GetDataViewQuery, DataViewDto>,
    ISingleQueryHandler<GetSingleCellDataViewForScriptExecutionQuery, DataViewResolveResult>,
    ICommandHandler<ApplyAsTemplateToChartsCommand>
{
    /// <summary>
    /// Builds the default view for a new execution from the execution it is based on, the given
    /// template name and the template source. It returns a notification, or null.
    /// </summary>
    Task<NotificationObject?> CreateDefaultScriptExecutionDataViewAsync(ScriptExecution scriptExecution,
        ScriptExecution basedOnScriptExecution, Dictionary<Guid, DataView> allRelevantDataViews,
        string templateNameFromLua, ITemplateSource templateSource, SharedTransaction transaction);

    /// <summary>
    /// Like the default variant, but takes no template name or template source.
    /// </summary>
    Task<NotificationObject?> CreateGroupScriptExecutionDataViewAsync(ScriptExecution scriptExecution, ScriptExecution basedOnScriptExecution,
        Dictionary<Guid, DataView> allDataViews, SharedTransaction transaction);

    Task DeleteByExecutionIdAsync(Guid executionId, SharedTransaction transaction);
    Task<DataView[]> LoadAllDataViewsAsync(Guid[] scriptExecutionIds, SharedTransaction transaction);
}
