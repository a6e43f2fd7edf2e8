/*
 * Turns progress changes for one script into a live stream of state and percentage. StartAsync
 * must run before DataObservable is read, because it stores the ids and builds the observable.
 * Changes flow through a BehaviorSubject, and Dispose completes the stream.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentScriptProgress;

public class ScriptProgressPublisher : IPublisher<ScriptProgressLiveData>
{
    private readonly ILogger _logger;
    /// <summary>
    /// Until the first change, subscribers receive Waiting at zero percent.
    /// </summary>
    private readonly BehaviorSubject<ScriptProgressLiveData> _progressSubject = new(new ScriptProgressLiveData
    {
        State = ScriptState.Waiting,
        Value = 0
    });


    public ScriptProgressPublisher(ILogger logger)
    {
        _logger = logger;
    }

    public Task StartAsync(Guid experimentId, Guid experimentCellId, Guid composerId, IObservable<LiveDataPublishRecord> recordObservable)
    {
        ExperimentId = experimentId;
        ExperimentCellId = experimentCellId;
        ComposerId = composerId;
        _logger.LogTrace("Starting Script Progress Publisher");
        // Replay(1).RefCount() shares one subscription among all current subscribers and hands the
        // latest value to any that subscribe late.
        DataObservable = _progressSubject.Replay(1).RefCount();
        return Task.CompletedTask;
    }

    public Guid ExperimentId { get; private set; }
    public Guid ExperimentCellId { get; private set; }
    public Guid ComposerId { get; private set; }

    public void Dispose()
    {
        // Completion is sent before disposal so that subscribers see the stream end.
        _progressSubject.OnCompleted();
        _progressSubject.Dispose();
    }

    public IObservable<ScriptProgressLiveData> DataObservable { get; private set; }

    public Task ExperimentScriptProgressChangedAsync(ExperimentScriptProgress change)
    {
        // Each change becomes a new record holding only state and percentage; the ids stay on the
        // publisher.
        _progressSubject.OnNext(new ScriptProgressLiveData
        {
            State = change.State,
            Value = change.Percentage
        });

        return Task.CompletedTask;
    }
}
