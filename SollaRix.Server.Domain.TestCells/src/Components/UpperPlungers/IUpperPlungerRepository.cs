/*
 * Extends the default upper plunger repository with a load of all plungers for one material id. It
 * also adds a search-filtered paged load and a matching count, each within a shared transaction.
 */
using SollaRix.Server.Domain.TestCells.Components.UpperPlungers.Models;
using SollaRix.Server.Utils.Server.Database;
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.Components.UpperPlungers;

public interface IUpperPlungerRepository : IDefaultRepository<UpperPlunger>
{
    Task<UpperPlunger[]> LoadAllByMaterialAsync(Guid materialId, SharedTransaction transaction);

    Task<UpperPlunger[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);

    Task<long> CountAllAsync(string searchFilter, SharedTransaction transaction);
}
