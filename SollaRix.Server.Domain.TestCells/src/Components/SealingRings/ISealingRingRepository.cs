/*
 * Extends the default sealing ring repository with a paged load narrowed by a search filter, and a
 * count over that same filter, both run inside a shared transaction.
 */
using SollaRix.Server.Domain.TestCells.Components.SealingRings.Models;
using SollaRix.Server.Utils.Server.Database;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.Components.SealingRings;

public interface ISealingRingRepository : IDefaultRepository<SealingRing>
{
    Task<SealingRing[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);

    Task<long> CountAllAsync(string searchFilter, SharedTransaction transaction);
}
