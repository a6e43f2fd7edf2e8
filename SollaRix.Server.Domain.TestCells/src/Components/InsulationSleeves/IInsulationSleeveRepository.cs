/*
 * Extends the default insulation sleeve repository with a lookup of every sleeve linked to one
 * electrode id. It also adds a filtered, paged load and a count for the same filter, each inside a
 * shared transaction.
 */
using SollaRix.Server.Domain.TestCells.Components.InsulationSleeves.Models;
using SollaRix.Server.Utils.Server.Database;
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.Components.InsulationSleeves;

public interface IInsulationSleeveRepository : IDefaultRepository<InsulationSleeve>
{
    Task<InsulationSleeve[]> LoadAllByElectrodeAsync(Guid electrodeId, SharedTransaction transaction);

    Task<InsulationSleeve[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);

    Task<long> CountAllAsync(string searchFilter, SharedTransaction transaction);
}
