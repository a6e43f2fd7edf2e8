using System;
using System.Threading.Tasks;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.TestCells.TestCells.Repositories;

/// <summary>
/// Repository for <see cref="CellBuild"/>.
/// </summary>
public interface ITestCellBuildRepository : IDefaultRepository<CellBuild>
{
  /// <summary>
  /// Load the latest cell builds by their test cell id.
  /// </summary>
  Task<CellBuild[]> LoadLatestByTestCellIdsAsync(Guid[] testCellIds, SharedTransaction transaction);
}
