/*
 * Serves the output of a script execution to three query types: the values of the latest output
 * line of a file, a page of parsed log lines from "log.txt", and a page of raw output lines. Each
 * handler reads through the shared repository inside the transaction carried by the query context,
 * then maps the stored rows to contract records. Row ids come from ToGuid, which hashes the
 * execution id and line number together, so the same line gets the same id on every call.
 */
#nullable enable

using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements;

public class ScriptExecutionStreamService : IScriptExecutionStreamService,
                                            ISingleQueryHandler<GetOutputLineQuery, GetOutputLineResult>,
                                            IListQueryHandler<ListRecentOutputLogItemsQuery, OutputLogLine>,
                                            IListQueryHandler<ListRecentOutputItemsQuery, OutputLine>
{
    private readonly IScriptExecutionOutputRepository _scriptExecutionOutputRepository;

    public ScriptExecutionStreamService(IScriptExecutionOutputRepository scriptExecutionOutputRepository)
    {
        _scriptExecutionOutputRepository = scriptExecutionOutputRepository;
    }

    /// <summary>
    /// Returns the values of the latest stored line of the given file, or SingleResult.Empty when
    /// the repository finds none. ScriptExecutionId must be set, because .Value is read without a
    /// check.
    /// </summary>
    public async Task<SingleResult<GetOutputLineResult>> HandleAsync(QueryContext<GetOutputLineQuery> context)
    {
        var query = context.Query;
        var transaction = context.Transaction;

        var result = await _scriptExecutionOutputRepository.GetLatestLinesAsync(query.ScriptExecutionId!.Value, query.FileName, [], transaction).ConfigureAwait(false);

        if (result != null)
        {
            return new GetOutputLineResult(result.Values);
        }

        return SingleResult<GetOutputLineResult>.Empty;
    }

    public async Task<ListResult<OutputLogLine>> HandleAsync(QueryContext<ListRecentOutputLogItemsQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        // A null Severities list becomes an empty filter. Each severity is converted to its log
        // level string before it is passed to the repository.
        var severityFilter = (request.Severities ?? [])
           .Select(i => i.ToLogLevelString())
           .ToArray();

        // The sort is ascending only when a LineNumber sort entry has Up set. A missing entry gives
        // the descending default.
        var lines = await _scriptExecutionOutputRepository.GetRecentLogLinesDescAsync(request.ScriptExecutionId!.Value,
                                                                                      "log.txt",
                                                                                      request.Page!,
                                                                                      request.SearchString,
                                                                                      severityFilter,
                                                                                      request.SortBy?.FirstOrDefault(i => i.Field == ListRecentOutputLogItemsQuerySortFields.LineNumber)?.Up ?? false,
                                                                                      transaction)
                         .ConfigureAwait(false);

        // The total uses the same search and severity filters but no paging, so TotalCount covers
        // all matching lines and not just this page.
        var count = await _scriptExecutionOutputRepository.CountRecentLogLinesDescAsync(request.ScriptExecutionId!.Value, "log.txt", request.SearchString, severityFilter, transaction)
                           .ConfigureAwait(false);

        // When "t", "severity" or "message" is missing, the empty string is used instead, so the
        // time becomes 0 and the message is empty.
        var items = lines
           .Select(i => new OutputLogLine(ToGuid(i.ScriptExecutionId.ToString() + i.LineNumber.ToString()),
                                          i.LineNumber,
                                          i.Values.GetValueOrDefault("t", string.Empty).ToDoubleWithDefault(0),
                                          i.Values.GetValueOrDefault("severity", string.Empty).ToLogSeverity(),
                                          i.Values.GetValueOrDefault("message", string.Empty))
           { })
           .ToArray();

        return new ListResult<OutputLogLine>()
               {
                   Items = items,
                   TotalCount = count
               };
    }

    public async Task<ListResult<OutputLine>> HandleAsync(QueryContext<ListRecentOutputItemsQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        // The latest line is fetched for its LineNumber, which drives both the reverse paging
        // below and TotalCount.
        var count = await _scriptExecutionOutputRepository.GetLatestLinesAsync(request.ScriptExecutionId!, request.FileName, [], transaction).ConfigureAwait(false);

        // calculate skip/take
        int skip = ((request.Page?.PageIndex ?? 0) * (request.Page?.PageSize ?? 10));
        // Without a Page, paging uses page 0 with 10 lines.
        int take = request.Page?.PageSize ?? 10;

        var descSort = request.SortBy?.FirstOrDefault(i => i.Field == ListRecentOutputItemsQuerySortFields.LineNumber);
        // Descending order applies only when a LineNumber sort entry exists with Up false. With no
        // entry, Up is null, and the ascending skip computed above is kept.
        if (descSort?.Up == false)
        {
            skip = (int)((count?.LineNumber ?? 0) - take + 1 - (request.Page?.PageIndex ?? 0) * take);
            if (skip < 0)
            {
                take += skip;
                skip = 0;
            }
        }

        var result = await _scriptExecutionOutputRepository.GetLinesOrderedByLineNumberAsync(request.ScriptExecutionId!, request.FileName, null, skip, take, [], transaction: transaction)
                                                           .ConfigureAwait(false);

        var items = result
                   .Select(i => new OutputLine(ToGuid(i.ScriptExecutionId.ToString() + i.LineNumber.ToString()), i.LineNumber, i.Values))
                   .ToArray();

        
        // The window was read in ascending line order, so it is reversed to put the newest line
        // first.
        if (descSort?.Up == false)
        {
            items = items
                   .Reverse()
                   .ToArray();
        }

        return new ListResult<OutputLine>()
               {
                   Items = items,
                   TotalCount = count == null ? null : count.LineNumber + 1
               };
    }

    /// <summary>
    /// Builds a deterministic Guid by hashing the UTF-8 bytes of the text with SHA-1 and keeping
    /// the first 16 of its 20 bytes.
    /// </summary>
    public static Guid ToGuid(string src)
    {
        var md5Bytes = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(src));
        Array.Resize(ref md5Bytes, 16);
        return new Guid(md5Bytes);
    }
}
