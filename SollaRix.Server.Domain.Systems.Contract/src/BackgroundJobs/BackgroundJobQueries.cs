using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;

/// <summary>
/// A background job of the server with its log and, once finished, its result.
/// </summary>
public record BackgroundJobDto(
    Guid Id,
    string Name,
    OperationLogEntryDto[] OutputLines,
    DateTimeOffset? StartedOn,
    DateTimeOffset? FinishedOn,
    bool HasError,
    IOperationResultDto? Result) : IServerDto
{
    /// <summary>
    /// One line per log entry: time, severity and message.
    /// </summary>
    public string PrintLogDetailed() =>
        string.Join(Environment.NewLine, OutputLines.Select(i => $"{i.Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{i.Severity}] {i.Message}"));
}

public record OperationLogEntryDto(DateTimeOffset Timestamp, OperationLogSeverity Severity, string Message);

[EntityInformation(Name = "BackgroundJob")]
public record GetBackgroundJob : ISubscribableSingleQuery<BackgroundJobDto>
{
    public Guid BackgroundJobId { get; init; }
}

/// <summary>
/// All background jobs, newest first.
/// </summary>
[EntityInformation(Name = "BackgroundJob")]
public record ListBackgroundJobs : IListQuery<BackgroundJobDto>
{
    public string Filter { get; init; } = string.Empty;

    public IQuery CreateSingleQuery(Guid id) => new GetBackgroundJob { BackgroundJobId = id };

    public Guid GetIdForModel(BackgroundJobDto model) => model.Id;
}
