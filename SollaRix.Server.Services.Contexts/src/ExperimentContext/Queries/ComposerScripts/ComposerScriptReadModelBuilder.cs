/*
 * Keeps a ComposerScript read model in step with composer aggregate events delivered through a
 * catch-up subscription. Creation events store a record holding the event's compressed script
 * body. A script configuration event then looks that record up, builds the final script text,
 * optionally exports it as a Lua file and stores it compressed with its hash and configuration.
 * Startable changes can clear the Configured flag, and deletion removes the record. The
 * configuration, startable and delete handlers need the record to already exist, because each
 * finds it with Single on ResponseId.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ComposerScripts;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using MediatR;
using Microsoft.Extensions.Logging;
using ComposerAggregate = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.ComposerAggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ComposerScripts;

public class ComposerScriptReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IComposerScriptExportSettings _composerScriptExportSettings;
    private readonly ILogger<ComposerScriptReadModelBuilder> _logger;
    private readonly IReadModelReader<ComposerScript> _reader;
    private readonly IReadModelWriter<ComposerScript> _writer;

    public ComposerScriptReadModelBuilder(ILogger<ComposerScriptReadModelBuilder> logger,
        IReadModelWriter<ComposerScript> writer, IReadModelReader<ComposerScript> reader,
        ICatchupSubscriptionHandler subscription, IComposerScriptExportSettings composerScriptExportSettings,
        IAggregatePositionRepository<ComposerScriptReadModelBuilder> position, IMediator mediator) :
        base(subscription, logger, mediator)
    {
        RestorePriority = 50;
        _writer = writer;
        _logger = logger;
        _reader = reader;
        _composerScriptExportSettings = composerScriptExportSettings;

        // Ties this builder's saved projection position to the events of ComposerAggregate.
        Register(position,
            new ProjectionSettings(typeof(ComposerAggregate), typeof(ComposerScriptReadModelBuilder)));

        subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<ScriptConfigurationCreated>(HandleAsync);
        subscription.RegisterEventHandler<ComposerStartableChanged>(HandleAsync);
        subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);
    }

    private Task HandleAsync(ComposerDeleted @event)
    {
        // Single throws if no record, or more than one, has this aggregate id, so a delete that
        // arrives before any creation event fails here.
        var composerScript =
            _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _writer.DeleteAsync(composerScript);
    }

    private async Task HandleAsync(ComposerStartableChanged @event)
    {
        var composerScript =
            _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Only a change from configured to not startable is written. Becoming startable never sets
        // Configured back to true; only a configuration event does that.
        if (composerScript.Configured && !@event.IsStartable)
        {
            composerScript.Configured = false;
            await _writer.UpsertAsync(composerScript).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(StandardComposerCreated @event)
    {
        // Standard and default creation are projected the same way, storing the event's
        // still-compressed body as Script.
        await _writer
            .UpsertAsync(new ComposerScript(@event.AggregateId, @event.VersionNumber, @event.Script.Body,
                @event.ScriptType)).ConfigureAwait(false);
    }

    private async Task HandleAsync(DefaultComposerCreated @event)
    {
        await _writer
            .UpsertAsync(new ComposerScript(@event.AggregateId, @event.VersionNumber, @event.Script.Body,
                @event.ScriptType)).ConfigureAwait(false);
    }

    private async Task HandleAsync(ScriptConfigurationCreated @event)
    {
        await CreateScriptConfigurationAsync(@event.AggregateId, @event.ScriptType, @event.ScriptConfiguration,
            @event.CustomScriptBody, @event.VersionNumber).ConfigureAwait(false);
        _logger.LogTrace("New ScriptConfigurationCreated: {@Event}", @event);
    }

    private async Task CreateScriptConfigurationAsync(Guid aggregateId, ScriptTypeEnum scriptType,
        string scriptConfiguration, ushort[] customScriptBody, long versionNumber, bool configured = true)
    {
        // Throws through Single when the creation event has not been projected for this aggregate.
        var composerScript = _reader.Get().Single(item => item.ResponseId == aggregateId);
        // Custom scripts take the whole body from the event. Other types keep the stored script
        // and swap only its step configuration section, so a later configuration event replaces
        // that section again in the already configured script.
        var script = scriptType == ScriptTypeEnum.CustomScript
            ? customScriptBody.UnCompressScript()
            : composerScript.Script.UnCompressScript().ReplaceStepConfigurationSection(scriptConfiguration);

        if (_composerScriptExportSettings.ExportScriptOnComplete)
        {
            // Both the folder and the file path are relative, so they resolve against the
            // process's current working directory. The N format writes the id as 32 hex digits
            // without hyphens.
            Directory.CreateDirectory("composerscripts");
            var filename = $"composerscripts/{aggregateId:N}.lua";
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            // Encoding.ASCII writes any non-ASCII character as '?' in the exported file only; the
            // stored copy below is built from the unencoded string.
            await File.WriteAllTextAsync(filename, script, Encoding.ASCII).ConfigureAwait(false);
        }

        composerScript.Script = script.CompressScript();
        // The hash is computed from the uncompressed text, not from the compressed bytes stored in
        // Script.
        composerScript.Hash = script.CalculateScriptHash();
        // The configured parameter defaults to true, and the only caller shown uses that default.
        composerScript.Configured = configured;
        composerScript.VersionNumber = versionNumber;
        composerScript.Configuration = scriptConfiguration;
        await _writer.UpsertAsync(composerScript).ConfigureAwait(false);
    }
}
