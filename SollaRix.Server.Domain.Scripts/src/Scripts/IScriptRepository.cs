/*
 * Extends the default Script repository with lookups by name and script target, by experiment and
 * cell group, by field name and value, and over master-data scripts, each joined to a
 * caller-supplied SharedTransaction. LoadAllPagedFromMasterDataAsync and
 * CountAllFromMasterDataAsync take the same search filter, so a caller can pair one page of
 * scripts with the total match count for paging.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Scripts.Scripts;

public interface IScriptRepository : IDefaultRepository<Script>
{
    Task<Script> LoadByNameAsync(string name, IScriptTarget scriptTarget, SharedTransaction transaction);
    Task<Script[]> LoadAllByExperimentsAsync(Guid[] experimentIds, bool withContent, SharedTransaction transaction);
    Task<Script[]> LoadAllByExperimentAsync(Guid experimentId, Guid cellGroupId, SharedTransaction transaction);
    Task<Script[]> LoadAllForMasterDataAsync(SharedTransaction transaction);
    Task<Script[]> LoadAllForMasterDataByNameAsync(string fieldName, string value, SharedTransaction transaction);
    Task<Script[]> LoadAllByExperimentAndFieldNameAsync(Guid experimentId, Guid cellGroupId, string fieldName, string value, SharedTransaction transaction);
    Task<Script[]> LoadAllPagedFromMasterDataAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);
    Task<long> CountAllFromMasterDataAsync(string searchFilter, SharedTransaction transaction);
}
