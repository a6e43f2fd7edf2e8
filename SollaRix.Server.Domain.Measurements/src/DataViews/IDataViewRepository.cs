/*
 * Declares data view storage on top of the default repository, with loads by one or several script
 * execution ids. It also finds the single-cell data view of an execution.
 */
using SollaRix.Server.Commands.Attributes;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements.DataViews;

[GenerateRepositoryImpl]
public interface IDataViewRepository : IDefaultRepository<DataView>
{
    Task<DataView[]> LoadForScriptExecutionsAsync(Guid[] scriptExecutionIds, SharedTransaction transaction);

    Task<DataView[]> LoadForScriptExecutionAsync(Guid scriptExecutionIds, SharedTransaction transaction);

    /// <summary>
    /// The attribute code loads the execution's data views and takes the first of type SingleCell.
    /// It returns that view's id, or null when nothing loads or no view is SingleCell.
    /// </summary>
    [CustomMethodImplFooter("""
        var results = await LoadForScriptExecutionAsync(scriptExecutionId, transaction);
        var result = results?.FirstOrDefault(x => x.Type == DataViewType.SingleCell);
        return result?.Id;
        """
    )]
    Task<Guid?> GetSingleCellDataViewIdByScriptExecutionAsync(Guid scriptExecutionId, SharedTransaction transaction);
}
