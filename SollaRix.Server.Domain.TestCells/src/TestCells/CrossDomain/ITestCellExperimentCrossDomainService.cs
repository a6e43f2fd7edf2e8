/*
 * Contract toward experiments. It lists cell group references for the last experiments of given
 * test cell ids, and returns a Guid-keyed map for experiments with non-released test cells, the
 * latter within a transaction.
 */
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Utils.Server.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;

public interface ITestCellExperimentCrossDomainService
{
    Task<IList<CellGroupReference>> GetLastExperimentsAsync(IList<Guid> testCellIds);
    Task<IDictionary<Guid, CellGroupReference>> GetExperimentsWithNonReleasedTestCellsAsync(Guid[] testCellIds, SharedTransaction transaction);
}
