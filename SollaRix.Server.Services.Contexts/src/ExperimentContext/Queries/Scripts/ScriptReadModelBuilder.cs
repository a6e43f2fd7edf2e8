/*
 * Keeps the Script read model in step with script and field-list events. The constructor stores
 * the readers, the writer and the notifier. It registers the tracked position and the two
 * aggregate types that feed this projection. It then binds one handler per event type. Most
 * handlers look up the single script whose ResponseId equals the event's AggregateId, change a few
 * properties, stamp the event's VersionNumber and upsert the script. FieldRenamed instead walks
 * every script. IsDefaultScriptForComposer also clears the flag on the previous default.
 * ChangeCustomScriptFinished sends a notification once its write has finished.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using MediatR;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Scripts;

public class ScriptReadModelBuilder : CatchupReadModelBuilderBase
{
    /// <summary>
    /// Read only by the FieldListAdded handler, which copies an existing field-list read model into
    /// a script.
    /// </summary>
    private readonly IReadModelReader<ScriptFieldList> _fieldListReader;
    private readonly IReadModelReader<Script> _scriptReader;
    private readonly IReadModelWriter<Script> _scriptWriter;
    private readonly INotification _notification;

    public ScriptReadModelBuilder(ILogger<ScriptReadModelBuilder> logger,
        IReadModelReader<ScriptFieldList> fieldListReader,
        IReadModelReader<Script> scriptReader,
        IReadModelWriter<Script> scriptWriter,
        INotification notification, ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<ScriptReadModelBuilder> position, IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _fieldListReader = fieldListReader;
        _scriptReader = scriptReader;
        _scriptWriter = scriptWriter;
        _notification = notification;

        // Events from both ScriptAggregate and FieldListAggregate streams reach this builder, with
        // its catch-up position kept in the repository typed to this class.
        Register(position, new ProjectionSettings(new List<Type>
        {
                typeof(ScriptAggregate),
                typeof(FieldListAggregate)
        }, typeof(ScriptReadModelBuilder)));

        // For events that reach this callback, the base helper is given the script whose
        // ResponseId matches the event's AggregateId, so the script's version can move on without
        // a dedicated handler.
        subscription.NotProcessedCallback = async(x) =>
        {
            await WriteVersionNumberAsync(x, _scriptReader, _scriptWriter, item => item.ResponseId == x.AggregateId).ConfigureAwait(false);
        };

        subscription.RegisterEventHandler<ScriptCreated>(HandleAsync); // Mapping From Event ScriptCreated
        subscription.RegisterEventHandler<ScriptBodyChanged>(HandleAsync); // Mapping From Event ScriptBodyChanged
        subscription.RegisterEventHandler<ChangeCustomScriptFinished>(HandleAsync);
        subscription.RegisterEventHandler<ScriptDeleted>(HandleAsync); // Mapping From Event ScriptDeleted
        subscription.RegisterEventHandler<ScriptDescriptionChanged>(HandleAsync); // Mapping From Event ScriptDescriptionChanged
        subscription.RegisterEventHandler<ScriptRenamed>(HandleAsync); // Mapping From Event ScriptRenamed
        subscription.RegisterEventHandler<WriteProtectionEnabled>(HandleAsync); // Mapping From Event WriteProtectionEnabled
        subscription.RegisterEventHandler<WriteProtectionDisabled>(HandleAsync); // Mapping From Event WriteProtectionDisabled
        subscription.RegisterEventHandler<FieldListAdded>(HandleAsync); // Mapping From Event FieldListAdded
        subscription.RegisterEventHandler<FieldListRemoved>(HandleAsync); // Mapping From Event FieldListRemoved
        subscription.RegisterEventHandler<IsDefaultScriptForComposer>(HandleAsync); // Mapping From Event IsDefaultScriptForComposer
        subscription.RegisterEventHandler<GraphColumnAdded>(HandleAsync); // Mapping From Event GraphColumnAdded
        subscription.RegisterEventHandler<GraphColumnRemoved>(HandleAsync); // Mapping From Event GraphColumnRemoved

        // Unlike the handlers above, this one is not keyed to a single script and may touch many
        // of them.
        subscription.RegisterEventHandler<FieldRenamed>(HandleAsync); // Mapping From Event FieldRenamed
    }

    /// <summary>
    /// Single throws when no script, or more than one script, carries the aggregate id, so
    /// ScriptCreated must already have been projected.
    /// </summary>
    private Task HandleAsync(GraphColumnAdded @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        model.GraphColumnId = @event.GraphColumnId;
        model.VersionNumber = @event.VersionNumber;
        return _scriptWriter.UpsertAsync(model);
    }

    private Task HandleAsync(GraphColumnRemoved @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        // Guid.Empty means "no graph column", the same value ScriptCreated starts with.
        model.GraphColumnId = Guid.Empty;
        model.VersionNumber = @event.VersionNumber;
        return _scriptWriter.UpsertAsync(model);
    }

    /// <summary>
    /// Moves the composer-default flag to this script; SingleOrDefault throws if two or more other
    /// scripts already hold it, and yields null when none does.
    /// </summary>
    private async Task HandleAsync(IsDefaultScriptForComposer @event)
    {
        var defaultScript = _scriptReader.Get()
            .SingleOrDefault(item => item.IsComposerDefaultScript && item.ResponseId != @event.AggregateId);

        var script = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        // The former default is written back with only its flag cleared; its VersionNumber is left
        // as it was.
        if (defaultScript != null)
        {
            defaultScript.IsComposerDefaultScript = false;
            await _scriptWriter
                .UpsertAsync(defaultScript)
                .ConfigureAwait(false);
        }

        script.IsComposerDefaultScript = true;
        script.VersionNumber = @event.VersionNumber;

        await _scriptWriter
            .UpsertAsync(script)
            .ConfigureAwait(false);
    }

    private Task HandleAsync(WriteProtectionDisabled @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        model.IsProtected = false;
        model.VersionNumber = @event.VersionNumber;
        return _scriptWriter.UpsertAsync(model);
    }

    private Task HandleAsync(WriteProtectionEnabled @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);
        model.IsProtected = true;
        model.VersionNumber = @event.VersionNumber;
        return _scriptWriter.UpsertAsync(model);
    }

    private Task HandleAsync(FieldListAdded @event)
    {
        // FileListId is looked up in the field-list read model, so that list must already be
        // projected or Single throws.
        var fieldList = _fieldListReader.Get()
            .Single(item => item.ResponseId == @event.FileListId);

        var script = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        script.FieldLists.Add(fieldList);
        script.VersionNumber = @event.VersionNumber;
        
        return _scriptWriter.UpsertAsync(script);
    }

    private Task HandleAsync(FieldListRemoved @event)
    {
        var script = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);
        // Removal searches only this script's own lists; a list it does not contain makes Single
        // throw.
        var fieldList = script.FieldLists.Single(item => item.ResponseId == @event.FileListId);

        script.FieldLists.Remove(fieldList);
        script.VersionNumber = @event.VersionNumber;
        return _scriptWriter.UpsertAsync(script);
    }

    private Task HandleAsync(ScriptCreated @event)
    {
        // A new script starts with no graph column; Upsert also overwrites any stored script with
        // the same id.
        var model = new Script(@event.AggregateId, @event.VersionNumber, @event.Name, @event.Description,@event.IsComposerScript, Guid.Empty, @event.ScriptType);
        return _scriptWriter.UpsertAsync(model);
    }

    private Task HandleAsync(ScriptRenamed @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);
        model.Name = @event.Name;
        model.VersionNumber = @event.VersionNumber;
        return _scriptWriter.UpsertAsync(model);
    }

    private Task HandleAsync(ScriptDescriptionChanged @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);
        model.Description = @event.Description;
        model.VersionNumber = @event.VersionNumber;
        return _scriptWriter.UpsertAsync(model);
    }

    private Task HandleAsync(ScriptBodyChanged @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);
        // Body, hash and composer flag all come from the event, so the stored hash is never
        // recomputed here.
        model.Body = @event.Body;
        model.Hash = @event.Hash;
        model.IsComposerScript = @event.IsComposerScript;
        model.VersionNumber = @event.VersionNumber;

        return _scriptWriter.UpsertAsync(model);
    }

    private async Task HandleAsync(ChangeCustomScriptFinished @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);
        
        // Only the version moves forward; the rest of the script is left untouched.
        model.VersionNumber = @event.VersionNumber;

        await _scriptWriter
            .UpsertAsync(model)
            .ConfigureAwait(false);

        // Sent after the upsert has been awaited, so the message carries a version that is already
        // stored.
        await _notification
            .NotifyAsync(new ChangeCustomScriptFinishedMessage()
            {
                ScriptId = @event.AggregateId, VersionNumber = @event.VersionNumber
            })
            .ConfigureAwait(false);
    }

    private Task HandleAsync(ScriptDeleted @event)
    {
        var model = _scriptReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);
        // Removes the read model outright; a second ScriptDeleted for the same id makes Single
        // throw.
        return _scriptWriter.DeleteAsync(model);
    }

    private async Task HandleAsync(FieldRenamed @event)
    {
        // Field ids can appear in any script's lists, so every script is scanned; VersionNumber is
        // not changed by this event.
        foreach (var script in _scriptReader.Get())
        {
            var changed = false;
            foreach (var fieldList in script.FieldLists)
            {
                // FirstOrDefault renames only the first matching field in each list; a script with
                // the field in two lists gets both renamed.
                var match = fieldList.Fields.FirstOrDefault(f => f.FieldId == @event.FieldId);
                if (match != null)
                {
                    match.Name = @event.Name;
                    changed = true;
                }
            }
            // Scripts with no matching field are not written, which avoids an upsert per script on
            // each rename.
            if (changed)
            {
                // Each upsert is awaited, so the handler completes only after the writes do.
                await _scriptWriter
                    .UpsertAsync(script)
                    .ConfigureAwait(false);
            }
        }
    }
}
