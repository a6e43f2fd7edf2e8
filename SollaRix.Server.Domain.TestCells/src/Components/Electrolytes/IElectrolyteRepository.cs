/*
 * Extends the default electrolyte repository with a search-filtered load by page number and page
 * size, and a count over the same filter string, both inside a shared transaction.
 */
using SollaRix.Server.Domain.TestCells.Components.Electrolytes.Models;
using SollaRix.Server.Utils.Server.Database;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.Components.Electrolytes;

public interface IElectrolyteRepository : IDefaultRepository<Electrolyte>
{
    Task<Electrolyte[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);

    Task<long> CountAllAsync(string searchFilter, SharedTransaction transaction);
}
