/*
 * Event-sourced aggregate that enforces the order of an import run. StartImport opens a run for a
 * version, ImportObject records objects within that run, and FinishImport closes it. Three fields
 * track whether a run is open, its version and the last finished version; they change only when
 * ImportStarted and ImportFinished are replayed. Each processor checks these fields, adds
 * validation failures, and emits its event only if the aggregate is still valid. Versions arrive
 * as strings and are parsed into System.Version, so they are compared numerically, component by
 * component.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Events;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Logging;
using Polly.Wrap;
using Polly;
using FluentValidation.Results;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate;
public class ImportAggregate : AggregateBase
{
    /// <summary>
    /// Registers all three processors and the two hydrators; ImportCreated and ObjectImported have
    /// no hydrator, so they change no state.
    /// </summary>
    private ImportAggregate(ILogger logger) : base(logger)
    {
        RegisterProcessor<StartImport>(Process);
        RegisterProcessor<FinishImport>(Process);
        RegisterProcessor<ImportObject>(Process);
        RegisterHydrator<ImportStarted>(Hydrate);
        RegisterHydrator<ImportFinished>(Hydrate);
    }

    /// <summary>
    /// Version of the run opened last. It stays set after the run finishes and is replaced only by
    /// the next ImportStarted.
    /// </summary>
    private Version? _currentProcessingVersion;
    private bool _isProcessing;
    /// <summary>
    /// Version of the most recently finished run; StartImport rejects any version at or below it.
    /// </summary>
    private Version? _lastProcessedVersion;

    /// <summary>
    /// Appends ImportCreated directly without calling AddCommandValidations. The state starts as
    /// not processing with no versions.
    /// </summary>
    public ImportAggregate(CreateImport command, ILogger logger) : this(logger)
    {
        var @event = ToEvent<ImportCreated>(command);

        AddEvent(@event);
    }

    public ImportAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
    {
        HydrateWith(events);
    }

    public override ISnapshot Snapshot
    {
        get => new NoSnaphot();
        protected set => throw new NotSupportedException();
    }

    /// <summary>
    /// Both checks run before the validity test, so one command can collect both failures.
    /// </summary>
    private void Process(StartImport command)
    {
        if (_isProcessing)
        {
            AddValidationFailure(new ValidationFailure("ProcessingStarted", "Import is currently processing")
            {
                ErrorCode = $"{"ProcessingStarted"}-1"
            });
        }

        // Example: after 1.2 has finished, starting 1.2 or 1.1.9 fails, while 1.10 passes because
        // 10 > 2. Starting 1.2.0 also passes, since a Version with an undefined component sorts
        // lower. new Version throws on a string it cannot parse.
        if (_lastProcessedVersion is not null && new Version(command.Version) <= _lastProcessedVersion)
        {
            AddValidationFailure(new ValidationFailure("AlreadyImported", $"Version {command.Version} is already imported")
            {
                ErrorCode = $"{"AlreadyImported"}-1"
            });
        }

        if ( !IsValid )
        {
            return;
        }

        var @event = ToEvent<ImportStarted>(command);
        @event.Version = command.Version;
        AddEvent(@event);
    }
    /// <summary>
    /// Closes a run only if one is open and the version matches the version being processed.
    /// </summary>
    private void Process(FinishImport command)
    {
        if (!_isProcessing)
        {
            AddValidationFailure(new ValidationFailure(
                "ProcessingNotStarted",
                $"Import is currently not processing")
            {
                ErrorCode = $"{"ProcessingNotStarted"}-1"
            });
        }

        // Example: with run 2.0 open, finishing with 2.0.0 is a mismatch, because Version("2.0")
        // does not equal Version("2.0.0").
        if (_currentProcessingVersion is not null && new Version(command.Version) != _currentProcessingVersion)
        {
            AddValidationFailure(new ValidationFailure(
                "VersionMismatch",
                $"Version {command.Version} is not eqal to {_currentProcessingVersion}")
                {
                    ErrorCode = $"{"VersionMismatch"}-1"
                });
        }

        if ( !IsValid )
        {
            return;
        }

        var @event = ToEvent<ImportFinished>(command);
        @event.Version = command.Version;
        AddEvent(@event);
    }
    /// <summary>
    /// Accepts an object only inside an open run with a matching version. The resulting
    /// ObjectImported carries the name and version but changes no aggregate state.
    /// </summary>
    private void Process(ImportObject command)
    {
        if (!_isProcessing)
        {
            AddValidationFailure(new ValidationFailure(
                "ProcessingNotStarted",
                $"Import is currently not processing")
            {
                ErrorCode = $"{"ProcessingNotStarted"}-1"
            });
        }

        // The same guard as FinishImport; before any ImportStarted has been replayed, the version
        // is not compared at all.
        if (_currentProcessingVersion is not null && new Version(command.Version) != _currentProcessingVersion)
        {
            AddValidationFailure(new ValidationFailure(
                "VersionMismatch",
                $"Version {command.Version} is not equal to {_currentProcessingVersion}")
                {
                    ErrorCode = $"{"VersionMismatch"}-1"
                });
        }

        if ( !IsValid )
        {
            return;
        }

        var @event = ToEvent<ObjectImported>(command);
        @event.Name = command.Name;
        @event.Version = command.Version;
        AddEvent(@event);
    }

    /// <summary>
    /// Opens a run. Hydration throws if a stored version string is not a valid Version.
    /// </summary>
    private void Hydrate(ImportStarted @event)
    {
        _isProcessing = true;
        _currentProcessingVersion = new Version(@event.Version);
    }

    /// <summary>
    /// Records the finished version and closes the run; _currentProcessingVersion keeps its value.
    /// </summary>
    private void Hydrate(ImportFinished @event)
    {
        _lastProcessedVersion = new Version(@event.Version);
        _isProcessing = false;
    }
}
