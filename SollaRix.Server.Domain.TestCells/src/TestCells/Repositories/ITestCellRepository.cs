using System.Threading.Tasks;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.TestCells.TestCells.Repositories;

/// <summary>
/// Repository for <see cref="TestCell"/>.
/// </summary>
public interface ITestCellRepository : IDefaultRepository<TestCell>
{
  /// <summary>
  /// Load only basic properties of <see cref="TestCell"/>.
  /// </summary>
  Task<TestCell[]> LoadTestCellsAsync(SharedTransaction transaction);

  /// <summary>
  /// Load only basic properties of <see cref="TestCell"/>.
  /// </summary>
  /// <param name="tags">Tags of test cells to load.</param>
  Task<TestCell[]> LoadTestCellsByTagsAsync(string[] tags, SharedTransaction transaction);

  /// <summary>
  /// Load only basic properties of <see cref="TestCell"/> paged.
  /// </summary>
  Task<TestCell[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize,
    SharedTransaction transaction);

  /// <summary>
  /// Count all test cells.
  /// </summary>
  Task<long> CountAllTestCellsAsync(string searchFilter, SharedTransaction transaction);
}
