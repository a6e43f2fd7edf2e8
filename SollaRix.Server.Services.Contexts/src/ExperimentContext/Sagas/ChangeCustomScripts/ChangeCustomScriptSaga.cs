/*
 * Coordinates a custom script body change across the script and composer aggregates. HandleAsync
 * for ChangeCustomScriptCommand runs under a one-permit semaphore. It disables write protection,
 * changes the body, stores a ChangeCustomScriptSagaEntity keyed by the correlation id, and then
 * re-enables protection. The WriteProtectionEnabled handler finds that entity and creates a
 * custom-script configuration on the composer. The ScriptConfigurationCreated handler then sends
 * ChangeCustomScriptFinish to the script and deletes the entity, and both event handlers do
 * nothing while RestoreRunning is set or when no entity matches the event's correlation id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts
{
    public class ChangeCustomScriptSaga
        : SagaBase,
          IHandleCommand<ChangeCustomScriptCommand>
    {
        private readonly IHandleCommand<ChangeScriptBody> _changeScriptBodyHandler;
        private readonly IHandleCommand<EnableWriteProtection> _enableWriteHandler;
        private readonly IHandleCommand<DisableWriteProtection> _disableWriteHandler;
        private readonly IHandleCommand<ChangeCustomScriptFinish> _changeCustomScriptFinishHandler;
        private readonly IHandleCommand<CreateScriptConfiguration> _createScriptConfigurationHandler;
        private readonly ILogger<ChangeCustomScriptSaga>              _logger;
        private readonly IReadModelReader<ChangeCustomScriptSagaEntity> _entityReader;
        private readonly IReadModelWriter<ChangeCustomScriptSagaEntity> _entityWriter;
        /// <summary>
        /// Holds one permit, so concurrent ChangeCustomScriptCommand calls run one after another
        /// instead of interleaving their disable, change and enable steps on the same script.
        /// </summary>
        private readonly SemaphoreSlim                                  _commandHandler;

        /// <summary>
        /// Initializes a instance of the <see cref="ChangeCustomScriptSaga"/> class
        ///  </summary>
        public ChangeCustomScriptSaga
        (
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<ChangeCustomScriptSaga> position,
            IHandleCommand<ChangeScriptBody> changeScriptBodyHandler,
            IHandleCommand<EnableWriteProtection> enableWriteHandler,
            IHandleCommand<DisableWriteProtection> disableWriteHandler,
            IHandleCommand<ChangeCustomScriptFinish> changeCustomScriptFinishHandler,
            IHandleCommand<CreateScriptConfiguration> createScriptConfigurationHandler,
            ILogger<ChangeCustomScriptSaga>           logger,
            IMediator                                    mediator,
            IReadModelReader<ChangeCustomScriptSagaEntity> entityReader,
            IReadModelWriter<ChangeCustomScriptSagaEntity> entityWriter,
            SagaSettings settings
        ):
            base( subscription, logger, mediator, settings )
        {
            _logger                                   = logger;
            _changeScriptBodyHandler                  = changeScriptBodyHandler;
            _commandHandler                            = new SemaphoreSlim( 1, 1 );
            _enableWriteHandler                       = enableWriteHandler;
            _disableWriteHandler                      = disableWriteHandler;
            _changeCustomScriptFinishHandler          = changeCustomScriptFinishHandler;
            _createScriptConfigurationHandler         = createScriptConfigurationHandler;
            _entityReader                             = entityReader;
            _entityWriter                             = entityWriter;

            // Passes the position repository and a ProjectionSettings naming ComposerAggregate and
            // ScriptAggregate to the base Register call.
            Register<ChangeCustomScriptSaga>( position, new ProjectionSettings( new List<Type> { typeof ( ComposerAggregate ), typeof ( ScriptAggregate ) }, typeof ( ChangeCustomScriptSaga ) ) );

            // Only these two event types are routed to this saga's private overloads.
            subscription.RegisterEventHandler<WriteProtectionEnabled>( HandleAsync );
            subscription.RegisterEventHandler<ScriptConfigurationCreated>(HandleAsync);
         }

        /// <inheritdoc cref="IHandleCommand{TCommand}.HandleAsync"/>
        public async Task<CommandResult> HandleAsync( ChangeCustomScriptCommand command )
        {
            try
            {
                await _commandHandler.WaitAsync()
                                     .ConfigureAwait( false );

                _logger.LogTrace("Executing {@Command}", command);
                // Any Error-severity validation item stops the saga before any aggregate is
                // touched; warnings alone let it continue.
                if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
                    return command.ToUnsuccessfulCommandResult(_logger, new Guid());

                // The caller's VersionNumber is used only here, and each later step takes the
                // version returned by the step before it. For example, if the disable step returns
                // 7, the body change is sent with 7 and the enable step with whatever the body
                // change returns.
                var resaultDisable = await _disableWriteHandler.HandleAsync(new DisableWriteProtection
                {
                    AggregateId = command.ScriptId,
                    CorrelationId = command.CorrelationId,
                    VersionNumber = command.VersionNumber
                }).ConfigureAwait(false);

                // An existing script that is only not write-protected (ScriptAggregate_5) still
                // gets its body changed, as a retry after a failed body change needs.
                if (!resaultDisable.IsSuccessful
                    && (resaultDisable.VersionNumber < 0
                        || resaultDisable.ValidationResults.Any(item => item.ErrorCode != "ScriptAggregate_5")))
                {
                    // A negative version is returned as a failure even when only ScriptAggregate_5
                    // was reported.
                    return resaultDisable;
                }

                _logger.LogInformation("Change Script Body. ScriptId : {ScriptId}", command.ScriptId);
                var changeScriptBodyResult = await _changeScriptBodyHandler.HandleAsync( new ChangeScriptBody
                {
                    AggregateId   = command.ScriptId,
                    CorrelationId = command.CorrelationId,
                    VersionNumber = resaultDisable.VersionNumber,
                    Body          = command.CustomScriptBody,
                    Hash          = command.CustomScriptHash
                } ).ConfigureAwait( false );

                // A failure here returns before any saga entity is written.
                if (!changeScriptBodyResult.IsSuccessful)
                {
                    return changeScriptBodyResult;
                }
                
               
                // Written before protection is re-enabled so the WriteProtectionEnabled handler
                // can find it by CorrelationId. The version is stored as 0, and the event handlers
                // send their commands with IgnoreConcurrency set.
                await _entityWriter.UpsertAsync(new ChangeCustomScriptSagaEntity(command.CorrelationId
                                                                                  , 0,command.ScriptId,command.ComposerId, command.CustomScriptBody,command.CustomScriptHash,command.ExperimentId,command.CellGroupId )).ConfigureAwait(false) ;

                var resault = await _enableWriteHandler.HandleAsync( new EnableWriteProtection
                {
                    AggregateId   = command.ScriptId,
                    CorrelationId = command.CorrelationId,
                    VersionNumber =  changeScriptBodyResult.VersionNumber
                } ).ConfigureAwait( false );

                // If enabling fails, the entity already written stays stored.
                if (!resault.IsSuccessful)
                {
                    return resault;
                }

                // Success covers only the synchronous steps; configuration creation and the finish
                // command follow from events.
                return new()
                {
                    AggregateId   = command.AggregateId,
                    IsSuccessful  = true
                };
            }
            finally
            {
                _commandHandler.Release();
            }
        }

        private async Task HandleAsync(WriteProtectionEnabled @event)
        {
            if ( RestoreRunning )
            {
                return;
            }

            // Matches the event's CorrelationId to the stored ResponseId, and events with no
            // matching entity are ignored. SingleOrDefault throws if two entities share the id.
            var item = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
            if ( item is null )
            {
                return;
            }

            // IsExperimentComposer is true only when ExperimentId is not Guid.Empty, and the
            // stored custom body is sent with ScriptConfiguration left null.
            var result = await _createScriptConfigurationHandler.HandleAsync(new CreateScriptConfiguration
            {
                AggregateId = item.ComposerId,
                CorrelationId = item.ResponseId,
                IgnoreConcurrency = true,
                ExperimentId = item.ExperimentId,
                CellGroupId = item.CellGroupId,
                IsExperimentComposer = item.ExperimentId != default,
                IsProgressPossible = true,
                ScriptType = ScriptTypeEnum.CustomScript,
                ScriptConfiguration = null,
                CustomScriptBody = item.CustomScriptBody,
            }).ConfigureAwait(false);

            // Throws to the subscription, since an event handler has no CommandResult to hand
            // back.
            if (!result.IsSuccessful)
                throw result.ToException(nameof(CreateScriptConfiguration));
        }
        
        private async Task HandleAsync(ScriptConfigurationCreated @event)
        {
            if ( RestoreRunning )
            {
                return;
            }

            var item = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
            if ( item is null )
            {
                return;
            }

            // The entity is deleted after this call, with no check on the finish command's result,
            // which ends the saga state for this correlation id.
            await _changeCustomScriptFinishHandler.HandleAsync( new ChangeCustomScriptFinish
            {
                AggregateId   = item.ScriptId,
                CorrelationId = item.ResponseId,
                IgnoreConcurrency = true
            } ).ConfigureAwait( false );

            await _entityWriter.DeleteAsync(item).ConfigureAwait(false);
        }
    }
}
