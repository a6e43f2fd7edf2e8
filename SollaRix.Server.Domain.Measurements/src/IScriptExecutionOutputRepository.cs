/*
 * A contract only: storage for the output files of script executions and for their lines, inside a
 * SharedTransaction that the caller passes in. It offers loading by execution or state, writing
 * lines one at a time or in batches, reading lines by range, by filter or backwards from the end,
 * counting, and deleting.
 */
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements;

/// <summary>
/// The outputs (files) of script executions and their lines.
/// </summary>
public interface IScriptExecutionOutputRepository : IDefaultRepository<ScriptExecutionOutput>
{
    Task<ScriptExecutionOutput[]> LoadAllByScriptExecutionAsync(Guid scriptExecutionId, SharedTransaction transaction);

    /// <summary>
    /// An overload taking several execution ids at once.
    /// </summary>
    Task<ScriptExecutionOutput[]> LoadAllByScriptExecutionAsync(Guid[] scriptExecutionId, SharedTransaction transaction);

    Task<ScriptExecutionOutput[]> LoadAllRunningAsync(SharedTransaction transaction);

    Task<ScriptExecutionOutput[]> LoadAllNotExportedAsync(SharedTransaction transaction);

    Task CreateLineAsync(ScriptExecutionOutputLine entity, SharedTransaction transaction);

    /// <summary>
    /// A batch variant of CreateLineAsync that takes a List and returns a ValueTask.
    /// </summary>
    ValueTask CreateLinesAsync(List<ScriptExecutionOutputLine> entities, SharedTransaction transaction);

    /// <summary>
    /// Lines of one file from fromLineNumber on, in line number order, at most count of them. Fields
    /// null keeps every value; filters is an OR of AND groups; toLineNumber bounds the range.
    /// </summary>
    Task<ScriptExecutionOutputLine[]> GetLinesOrderedByLineNumberAsync(
        Guid scriptExecutionId,
        string fileName,
        string[]? fields,
        long fromLineNumber,
        long count,
        List<List<ScriptExecutionStreamSubscriptionFilter>>? filters,
        long? toLineNumber = null,
        SharedTransaction transaction = null!);

    /// <summary>
    /// Paged and searchable by text and severity; sortUp selects the order.
    /// </summary>
    Task<ScriptExecutionOutputLine[]> GetRecentLogLinesDescAsync(Guid scriptExecutionId, string fileName, Page page, string searchString, string[] severityFilter, bool sortUp, SharedTransaction transaction);

    Task<long> CountRecentLogLinesDescAsync(Guid scriptExecutionId, string fileName, string searchString, string[] severityFilter, SharedTransaction transaction);

    /// <summary>
    /// The filter is a list of lists whose inner lists may each be null, unlike the filters of
    /// GetLinesOrderedByLineNumberAsync.
    /// </summary>
    Task<ScriptExecutionOutputLine?> GetLatestLinesAsync(Guid scriptExecutionId, string fileName, List<List<ScriptExecutionStreamSubscriptionFilter>?>? filter, SharedTransaction transaction);

    /// <summary>
    /// lastNthItem counts from the end of the file; the result is null when no line is found.
    /// </summary>
    Task<ScriptExecutionOutputLine?> GetNthLineFromBackAsync(Guid scriptExecutionId, string fileName, List<List<ScriptExecutionStreamSubscriptionFilter>?>? filter, long lastNthItem, SharedTransaction transaction);

    /// <summary>
    /// Returns a double for one execution.
    /// </summary>
    Task<double> GetMaxTAsync(Guid scriptExecutionId, SharedTransaction transaction);

    Task<long> GetLineCountAsync(Guid scriptExecutionId, string fileName, SharedTransaction transaction);

    Task DeleteByExecutionIdAsync(Guid scriptExecutionId, SharedTransaction transaction);

    /// <summary>
    /// Deletes at most count lines and returns how many it deleted, with a nullable line number
    /// beside the count.
    /// </summary>
    Task<(int Deleted, int? FromLineNumber)> DeleteOutputLinesPartiallyByExecutionIdAsync(Guid scriptExecutionId, int count, SharedTransaction transaction);

    /// <summary>
    /// Reads a file of the execution as string keys and string values.
    /// </summary>
    Task<Dictionary<string, string>> LoadVariableFileAsync(Guid scriptExecutionId, string fileName, SharedTransaction transaction);
}
