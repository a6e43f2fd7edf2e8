/*
 * Adds two methods to the default electrode repository: a filtered, paged load, and a count that
 * takes the same search filter. Both run within a caller-supplied shared transaction.
 */
using SollaRix.Server.Domain.TestCells.Components.Electrodes.Models;
using SollaRix.Server.Utils.Server.Database;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.Components.Electrodes;

public interface IElectrodeRepository : IDefaultRepository<Electrode>
{
    Task<Electrode[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);

    Task<long> CountAllAsync(string searchFilter, SharedTransaction transaction);
}
