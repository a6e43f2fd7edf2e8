/*
 * Record identifying a test cell by Guid, tag and PAT cell type only.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;

namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionTestCellReference(Guid TestCellId, string CellTag, TestCellPatCellType PatCellType);
