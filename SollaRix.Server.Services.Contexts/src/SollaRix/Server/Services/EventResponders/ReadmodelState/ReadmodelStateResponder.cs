using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.EventResponders.ReadmodelState
{
    public class ReadmodelState
    {
        public ReadmodelState(string readmodelName, int restorePriority)
        {
            ReadmodelName = readmodelName;
            RestorePriority = restorePriority;
        }

        public ReadModelStateEnum State { get; set; }

        public int RestorePriority { get; set; }

        public string ReadmodelName { get; }
    }
    /// <summary>
    /// Tracks every registered read model and its state, and drives the startup sequence: read
    /// models start in batches of rising restore priority, and AllReadmodelsLive is announced once.
    /// </summary>
    public class ReadmodelStateResponder
        : INotificationHandler<Contract.Notification.Internal.Readmodel.RegisterReadmodel>,
            INotificationHandler<Contract.Notification.Internal.Readmodel.ReadmodelStateChanged>, IDisposable
    {
        private readonly ILogger<ReadmodelStateResponder> _logger;
        private readonly IMediator _mediator;
        private bool _isLive;
        private ConcurrentDictionary<string, ReadmodelState> _registry = new();
        private Subject<Contract.Notification.Internal.Readmodel.RegisterReadmodel> _registrationSubject = new();
        private Subject<Contract.Notification.Internal.Readmodel.ReadmodelStateChanged> _stateChangedSubject = new();
        private CompositeDisposable? _disposable = new();

        public ReadmodelStateResponder(ILogger<ReadmodelStateResponder> logger, IMediator mediator)
        {
            _logger = logger;
            _mediator = mediator;
            // Registration counts as finished once no RegisterReadmodel arrives for 2 seconds. The
            // timeout ends the sequence with a TimeoutException, and that error handler starts the
            // first batch. Registrations after that point are not recorded.
            _registrationSubject.Timeout(TimeSpan.FromSeconds(2)).Subscribe(AddItemToRegistry, StartFirstReadmodels)
                .DisposeWith(_disposable);
            // The state-change stream is published so that one subscription updates the registry
            // and two throttled ones react to it. The registry subscription is attached first, so
            // the state is already set when they run. Read models report their states from their
            // own subscription threads: Synchronize hands the changes on one at a time, as Throttle
            // needs (two changes at once could leave the earlier one scheduled and the last one
            // dropped, and then the next batch never starts).
            var connectedStateChangedSubject = _stateChangedSubject.Synchronize().Publish();
            connectedStateChangedSubject.CatchLogAndIgnore(_logger, "Error handling change read model state").Subscribe(ChangeReadmodelState).DisposeWith(_disposable);
            // The throttle waits until state changes have been quiet for 1 second. Only the last
            // change of a burst decides whether the next batch starts, using the priority of that
            // read model.
            connectedStateChangedSubject.Throttle(TimeSpan.FromSeconds(1)).SelectMany(async (item) =>
            {
                return await StartNextReadmodelsAsync(item.RestorePriority);
            }).CatchLogAndIgnore(_logger, "Error starting next readmodel")
                .Subscribe().DisposeWith(_disposable);
            // DistinctUntilChanged and the true-only filter let AllReadmodelsLive be published at
            // most once. CheckAllItemsLive also returns false after _isLive is set.
            connectedStateChangedSubject.Throttle(TimeSpan.FromSeconds(1)).Select(_ => CheckAllItemsLive()).Where(item => item).DistinctUntilChanged().SelectMany(async (item) =>
            {
                return await SetAllReadmodelsLiveAsync(isLive: item);
            }).CatchLogAndIgnore(_logger, "Error setting all readmodels alive").Subscribe().DisposeWith(_disposable);
            // Connect runs only after all three subscribers are attached, so none of them misses
            // an early notification.
            connectedStateChangedSubject.Connect();
        }
        
        /// <summary>
        /// This is reached only when registration ends. Any error other than a timeout is ignored,
        /// and then nothing is started.
        /// </summary>
        private void StartFirstReadmodels(Exception exception)
        {
            if (exception.GetType() == typeof(TimeoutException))
            {
                _mediator
                    .Publish(new Contract.Notification.Internal.Readmodel.StartReadmodels(
                        GetLowestRestorePriority(_registry)))
                    .GetAwaiter().GetResult();
            }
        }

        private void AddItemToRegistry(Contract.Notification.Internal.Readmodel.RegisterReadmodel item)
        {
            // A read model whose name is already registered is rejected, and its first
            // registration stays in force.
            if (_registry.TryAdd(item.ReadmodelName, new ReadmodelState(item.ReadmodelName, item.RestorePriority)))
            {
                _logger.LogTrace("Readmodel {ReadmodelName} changed State to {State}", item.ReadmodelName,
                    ReadModelStateEnum.Wait);
            }
            else
            {
                _logger.LogError("Could not Add Readmodel {ReadmodelName}", item.ReadmodelName);
            }
        }

        private bool CheckAllItemsLive()
        {
            // An empty registry counts as all live. Subscribing counts the same as Live.
            return _registry.Values.All(rm => IsReady(rm.State) && !_isLive);
        }
        /// <summary>
        /// Live or Subscribing, or stopped: a read model that stops on its own (the snapshot
        /// service of an aggregate that allows no snapshots stops on its first event) is not waited
        /// for, or an event during the startup would keep the later priorities from ever starting.
        /// </summary>
        private static bool IsReady(ReadModelStateEnum state) =>
            state is ReadModelStateEnum.Live or ReadModelStateEnum.Subscribing or ReadModelStateEnum.Stopped or ReadModelStateEnum.TerminationSignalReceived;

        private void ChangeReadmodelState(Contract.Notification.Internal.Readmodel.ReadmodelStateChanged item)
        {
            if (!_registry.TryGetValue(item.ReadmodelName, out var readmodelState))
            {
                _logger.LogError("Readmodel {ReadmodelName} not found", item.ReadmodelName);
                return;
            }
            readmodelState.State = item.StateEnum;
            _logger.LogTrace("Readmodel {ReadmodelName} changed State to {State}", item.ReadmodelName, item.StateEnum);

        }

        /// <summary>
        /// Starts the next batch only when every read model at the given priority is ready (see
        /// IsReady). It does nothing while any of them is still starting.
        /// </summary>
        private async Task<System.Reactive.Unit> StartNextReadmodelsAsync(int lastRestorePriority)
        {
            // Leave the throttle's lock first: a batch whose subscriptions start synchronously
            // reports its states from within this call, and the throttle drops values that arrive
            // while it forwards one, so the next batch would never start.
            await Task.Yield();
            var readmodelsWithSamePriority = _registry.Values.Where(item => item.RestorePriority == lastRestorePriority).ToList();
            if (!readmodelsWithSamePriority.All(item => IsReady(item.State)))
            {
                return System.Reactive.Unit.Default;
            }
            
            var newPriority = GetLowestRestorePriority(_registry);
            // A value of 0 means no read model is waiting, so a read model registered with
            // priority 0 would never be started here.
            if(newPriority != 0)
            {
                _logger.LogInformation("*********************** Starting Readmodels with Priority {Priority} ***********************",lastRestorePriority);
                
                await _mediator.Publish(new Contract.Notification.Internal.Readmodel.StartReadmodels(newPriority)).ConfigureAwait(false);
            }
            
            return System.Reactive.Unit.Default;
        }
        private async Task<System.Reactive.Unit> SetAllReadmodelsLiveAsync(bool isLive)
        {
            _isLive = isLive;
            {
                
                _logger.LogInformation("*********************** All Readmodels are live. ***********************");
                await _mediator.Publish(new Contract.Notification.Internal.Readmodel.AllReadmodelsLive()).ConfigureAwait(false);
                // Completing the subject ends the state-change pipeline. Later
                // ReadmodelStateChanged notifications are not processed.
                _stateChangedSubject.OnCompleted();
            }
            return System.Reactive.Unit.Default;
        }

        public Task Handle(Contract.Notification.Internal.Readmodel.RegisterReadmodel notification, CancellationToken cancellationToken)
        {
            _registrationSubject.OnNext(notification);
            return Task.CompletedTask;
        }

        public Task Handle(Contract.Notification.Internal.Readmodel.ReadmodelStateChanged notification, CancellationToken cancellationToken)
        {
            _stateChangedSubject.OnNext(notification);
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Returns the smallest restore priority among read models still in Wait, or 0 if none is
        /// waiting. For example, waiting priorities 1000 and 500 give 500.
        /// </summary>
        private static int GetLowestRestorePriority(ConcurrentDictionary<string, ReadmodelState> registry)
        {
            var items = registry.Values.Where(item => item.State == ReadModelStateEnum.Wait).ToList();
            if (!items.Any())
            {
                return 0;
            }
            return items.Select(item => item.RestorePriority).Min();
        }

        public void Dispose()
        {
            _registrationSubject?.Dispose();
            _stateChangedSubject?.Dispose();
            _disposable?.Dispose();
        }
    }
}
