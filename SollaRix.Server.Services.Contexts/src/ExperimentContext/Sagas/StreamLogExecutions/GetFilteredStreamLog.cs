/*
 * Answers a paged query for the log entries of one measurement, filtered by message text and by a
 * set of severities. HandleAsync builds a LINQ expression predicate, and GetResponse fills in
 * default paging values, points the reader at the measurement's collection, counts the matches and
 * fetches one page ordered newest first. The work runs synchronously and is returned as an already
 * completed task.
 */
using System.Linq.Expressions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public class GetFilteredStreamLog : IHandlePagedQuery<GetFilteredStreamLogQuery, MeasurementLogDataEntry>
{
    private readonly IReadModelReader<MeasurementLogDataEntry> _reader;

    public GetFilteredStreamLog(IReadModelReader<MeasurementLogDataEntry> reader)
    {
        _reader = reader;
    }

    public Task<PagedQueryResponse<MeasurementLogDataEntry>> HandleAsync(GetFilteredStreamLogQuery query, CancellationToken token)
    {
        return Task.FromResult(GetResponse(query, item => item.TimeFromHardware, item => item.Created, Predicate(query)));
    }

    private static Expression<Func<MeasurementLogDataEntry, bool>> Predicate(GetFilteredStreamLogQuery query)
    {
        // The flags are worked out once, outside the expressions, so each expression only captures
        // booleans. A non-null but empty Severity list leaves all three flags false, so nothing
        // matches.
        var wantInfo = query.Severity != null && query.Severity.Contains(ControllerLogDataSeverity.Information);
        var wantWarning = query.Severity != null && query.Severity.Contains(ControllerLogDataSeverity.Warning);
        var wantError = query.Severity != null && query.Severity.Contains(ControllerLogDataSeverity.Error);

        Expression<Func<MeasurementLogDataEntry, bool>> predicate;

        // A filter that is empty or only whitespace counts as no filter, and only the severity set
        // is applied.
        if (!string.IsNullOrWhiteSpace(query.Filter))
        {
            if (query.Severity == null)
                predicate = item =>
                    item.Message.Contains(query.Filter);
            else
                predicate = item =>
                    item.Message.Contains(query.Filter) && (
                    (wantInfo == true && item.Severity == ControllerLogDataSeverity.Information) ||
                    (wantWarning == true && item.Severity == ControllerLogDataSeverity.Warning) ||
                    (wantError == true && item.Severity == ControllerLogDataSeverity.Error));

            return predicate;
        }

        // With neither a filter nor a severity list, every entry in the collection matches.
        if (query.Severity == null)
            predicate = item => true;
        else
            predicate = item =>
                wantInfo == true && item.Severity == ControllerLogDataSeverity.Information ||
                wantWarning == true && item.Severity == ControllerLogDataSeverity.Warning ||
                wantError == true && item.Severity == ControllerLogDataSeverity.Error;

        return predicate;
    }

    private PagedQueryResponse<MeasurementLogDataEntry> GetResponse<TKey1, TKey2>(
        GetFilteredStreamLogQuery query,
        Expression<Func<MeasurementLogDataEntry, TKey1>> orderBy,
        Expression<Func<MeasurementLogDataEntry, TKey2>> thenBy,
        Expression<Func<MeasurementLogDataEntry, bool>> predicate)
    {
        // Zero paging values are written back into the query object, so the response reports the
        // defaults that were used.
        if (query.PageSize == 0)
            query.PageSize = 100;

        if (query.PageNumber == 0)
            query.PageNumber = 1;

        // The collection name is set on the reader instance itself, and both reads below depend on
        // it being set first.
        _reader.CollectionName = StreamLogName.GetCollectionName(query.MeasurementId);

        var totalResults = _reader.Get().Count(predicate);
        // Example: 250 matches with page size 100 gives Ceiling(2.5) = 3 pages, and page 3 skips
        // 200 entries and returns the last 50.
        var totalPages = (int)Math.Ceiling(totalResults / (double)query.PageSize);
        var skipResults = query.PageSize * (query.PageNumber - 1);

        // Ties on TimeFromHardware are broken by Created, both descending. The count above is a
        // separate query, so the two can differ if entries arrive in between.
        var paged = _reader.Get()
            .Where(predicate)
            .OrderByDescending(orderBy)
            .ThenByDescending(thenBy)
            .Skip(skipResults)
            .Take(query.PageSize);

        var result = new PagedQueryResponse<MeasurementLogDataEntry>
        {
            PageSize = query.PageSize,
            PageNumber = query.PageNumber,
            TotalPages = totalPages,
            TotalResults = totalResults,
            Responses = paged.ToList()
        };

        return result;
    }
}
