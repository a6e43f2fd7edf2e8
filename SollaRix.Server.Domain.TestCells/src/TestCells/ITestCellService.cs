/*
 * Combines the test cell query and command handlers into one contract: list and get queries,
 * create-or-update, delete and disassemble commands, and a script execution query. It adds methods
 * for direct calls: ensuring cells exist from TestCellWithPatButton entries, notifying updates by
 * cell tag, loading cells by id, updating the current cell build from dynamic fields, and
 * disassembling one cell.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.TestCells;

public interface ITestCellService :
    IListQueryHandler<ListTestCellQuery, TestCellDto>,
    ISingleQueryHandler<GetTestCellQuery, TestCellDto>,
    ICommandHandler<CreateOrUpdateTestCellCommand>,
    ICommandHandler<DeleteTestCellCommand>,
    ICommandHandler<DisassembleTestCellCommand>,
    ISingleQueryHandler<GetScriptExecutionsForTestCellBuildsQuery, GetScriptExecutionsForTestCellBuildsResult>
{
    Task<ICommandResult> EnsureExistsAsync(TestCellWithPatButton[] patButtons);
    Task NotifyUpdateAsync(string reason, params string[] cellTags);
    Task<TestCellDto[]> LoadTestCellsByIdsAsync(Guid[] testCellIds, SharedTransaction transaction);
    
    /// <summary>
    /// Returns the integer command result together with notifications whose element type is
    /// nullable, so callers must allow null entries.
    /// </summary>
    Task<(int commandResult, IList<NotificationObject?> notifications)> AddOrUpdateCurrentCellBuildAsync(Guid testCellId, IDynamicField[] fields, SharedTransaction transaction);
    /// <summary>
    /// The experiments map has the same Guid-to-CellGroupReference shape that
    /// GetExperimentsWithNonReleasedTestCellsAsync returns. The caller decides whether validation
    /// is skipped.
    /// </summary>
    Task<NotificationObject> DisassembleAsync(Guid testCellId, IDictionary<Guid, CellGroupReference> currentExperiments, bool skipValidation, SharedTransaction transaction);
}
