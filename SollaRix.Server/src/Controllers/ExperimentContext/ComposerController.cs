/*
 * Serves an HTTP API under api/Composer for reading, exporting, importing and editing composers,
 * their steps, step limits and limit conditions. Reads go through typed query handlers injected
 * per query and response type, and each result is turned into a response by ToActionResult; the
 * two export actions instead send raw bytes back as a file download. The import action builds its
 * command from an uploaded file, and every other write endpoint binds a command object from the
 * JSON body. All commands are passed, together with the controller, to the one shared dynamic
 * handler, and its result is converted with ToActionResult. The using aliases pin each command
 * name to its type in the Services aggregate namespaces; in C# an alias takes precedence over a
 * same-named type brought in by a namespace import.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExportComposers;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateComposers;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ImportComposers;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ChangeComposerDescription = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer.ChangeComposerDescription;
using ChangeSafetyLimits = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer.ChangeSafetyLimits;
using ChangeComposerStepAmplitude = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepAmplitude;
using ChangeComposerStepAverage = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepAverage;
using ChangeComposerStepType = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepType;
using ChangeComposerStepValue = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepValue;
using ChangeComposerStepRecordingCriteria = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepRecordingCriteria;
using DecrementComposerStepPosition = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.DecrementComposerStepPosition;
using IncrementComposerStepPosition = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.IncrementComposerStepPosition;
using SetElectrodeModeComposerStep = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.SetElectrodeModeComposerStep;
using ChangeComposerStepSlewRate = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepSlewRate;
using ChangeComposerStepFrequenciesPerDecade = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepFrequenciesPerDecade;
using ChangeComposerStepBandwidth = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepBandwidth;
using ChangeComposerStepCurrentRange = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepCurrentRange;
using ChangeComposerStepFromFrequency = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepFromFrequency;
using ChangeComposerStepToFrequency = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepToFrequency;
using ChangeComposerStepOrderMagnitude = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepOrderMagnitude;
using ChangeComposerStepCurrentValueType = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepCurrentValueType;
using ChangeComposerStepVoltageValueType = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepVoltageValueType;
using ChangeComposerStepDifferentialCapacity = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeComposerStepDifferentialCapacity;
using RenameComposerStep = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.RenameComposerStep;
using CreateComposerStep = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.CreateComposerStep;
using CreateLimit = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.CreateLimit;
using ChangeLimit = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeLimit;
using DeleteLimit = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.DeleteLimit;
using CreateLimitCondition = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.CreateLimitCondition;
using ChangeLimitCondition = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.ChangeLimitCondition;
using DeleteLimitCondition = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.DeleteLimitCondition;
using DeleteComposerStep = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step.DeleteComposerStep;
using RenameComposer = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer.RenameComposer;
using DeleteComposer = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer.DeleteComposer;

namespace SollaRix.Server.Controllers.ExperimentContext
{
    [Route("api/[controller]")]
    [Produces("application/json")]
    public partial class ComposerController : ControllerBase
    {
        /// <summary>
        /// Paged list handler: takes a GetFilteredQuery and yields pages of ScriptComposer, and
        /// only the parameterless GET uses it.
        /// </summary>
        private readonly Contract.Infrastructure.Queries.Queries.IHandlePagedQuery<GetFilteredQuery, ScriptComposer> _filteredQuery;
        /// <summary>
        /// Single-composer lookup. It shares the GetSingleQuery input type with
        /// _numberOfStepInitializedEventsQuery, and the two differ only in their response type, so
        /// both closed generic types must be resolvable for the controller to be constructed.
        /// </summary>
        private readonly Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<GetSingleQuery, ScriptComposer> _singleQuery;
        /// <summary>
        /// Produces the ELC export payload, meaning the bytes and a file name, for the ELC overload
        /// of GetExport.
        /// </summary>
        private readonly Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<ExportElcQuery, ExportComposerResponse> _exportComposerQuery;
        /// <summary>
        /// Produces the full Lua script export; a null result from it is answered with 404 by the
        /// Lua export action.
        /// </summary>
        private readonly Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<ExportLuaScriptQuery, LuaScriptResponse> _getLuaScript;
        /// <summary>
        /// Yields the step-initialized event count for a composer, from the same GetSingleQuery
        /// input that _singleQuery takes.
        /// </summary>
        private readonly Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<GetSingleQuery, NumberOfStepInitializedEvents> _numberOfStepInitializedEventsQuery;
        /// <summary>
        /// Shared entry point for every command, import included, so adding a command endpoint
        /// needs no new field.
        /// </summary>
        private readonly Contract.Infrastructure.Commands.IDynamicHandler _dynamicHandler;

        /// <summary>
        /// All six dependencies come from the container; a missing registration fails when the
        /// controller is activated, before any action runs.
        /// </summary>
        public ComposerController(Contract.Infrastructure.Queries.Queries.IHandlePagedQuery<GetFilteredQuery, ScriptComposer> filteredQuery,
            Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<GetSingleQuery, ScriptComposer> singleQuery,
            Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<ExportElcQuery, ExportComposerResponse> exportComposerQuery,
            Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<ExportLuaScriptQuery, LuaScriptResponse> getLuaScript,
            Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<GetSingleQuery, NumberOfStepInitializedEvents> numberOfStepInitializedEventsQuery,
            Contract.Infrastructure.Commands.IDynamicHandler dynamicHandler)
        {
            // Stored as-is; controllers are created per request by default, so these references
            // normally live for one request.
            _filteredQuery = filteredQuery;
            _singleQuery = singleQuery;
            _exportComposerQuery = exportComposerQuery;
            _getLuaScript = getLuaScript;
            _numberOfStepInitializedEventsQuery = numberOfStepInitializedEventsQuery;
            _dynamicHandler = dynamicHandler;
        }

        #region Composer

        /// <summary>
        /// With no template this maps to GET api/Composer. GetFilteredQuery has no [FromBody], so
        /// its values are bound from request values such as the query string, not from a JSON body.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(Contract.Infrastructure.Queries.Queries.PagedQueryResponse<ScriptComposer>))]
        public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
        {
            // The bound CancellationToken is tied to the request, so a client disconnect can
            // cancel the query.
            var result = await _filteredQuery.HandleAsync(query, token).ConfigureAwait(false);
            // ProducesResponseType only documents the 200 shape for API descriptions; the real
            // status and body are whatever ToActionResult builds from the handler result.
            return this.ToActionResult(result);
        }

        /// <summary>
        /// The {ResponseId} route value binds by name onto the matching property of GetSingleQuery.
        /// For example, GET api/Composer/abc reaches this action while GET api/Composer reaches the
        /// paged list.
        /// </summary>
        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(ScriptComposer))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            // Same query object type as the count endpoint, but this handler returns the
            // ScriptComposer itself.
            var result = await _singleQuery.HandleAsync(query, token).ConfigureAwait(false);
            return this.ToActionResult(result);
        }

        /// <summary>
        /// The extra segment keeps this from clashing with the single-item GET. For example,
        /// api/Composer/abc/numberOfStepInitializedEvents lands here with ResponseId bound to abc.
        /// </summary>
        [HttpGet]
        [Route("{ResponseId}/numberOfStepInitializedEvents")]
        [ProducesResponseType(200, Type = typeof(NumberOfStepInitializedEvents))]
        public async Task<IActionResult> GetNumberOfStepInitializedEvents(GetSingleQuery query, CancellationToken token)
        {
            // Per the declared 200 type, the result is a NumberOfStepInitializedEvents object
            // rather than a bare number.
            var result = await _numberOfStepInitializedEventsQuery.HandleAsync(query, token).ConfigureAwait(false);
            return this.ToActionResult(result);
        }

        /// <summary>
        /// PUT on api/Composer creates a composer. The C# name Put does not choose the verb; the
        /// Http attribute does, which is why several methods named Put here are mapped to POST.
        /// </summary>
        [HttpPut]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateComposer command)
        {
            // No cancellation token is passed to command handling, unlike the query endpoints.
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// The whole DeleteComposer command, aggregate id included, comes from the JSON body. The
        /// {AggregateId} segment only has to be present for the route to match, because [FromBody]
        /// does not merge route values into the object.
        /// </summary>
        [HttpDelete("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteComposer command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Rename is a POST to .../name even though the method is named Put. C# separates the
        /// overloads by parameter type, and routing separates them by verb plus template.
        /// </summary>
        [HttpPost("{AggregateId}/name")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] RenameComposer command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Duplication has its own sub-route under the source composer's id and is dispatched
        /// exactly like the other commands.
        /// </summary>
        [HttpPut("{AggregateId}/duplicate")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] DuplicateComposer command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// This route carries no aggregate id and sits directly under api/Composer, so any id has
        /// to travel inside the UploadCustomScript body.
        /// </summary>
        [HttpPut("uploadscript")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] UploadCustomScript command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// GET api/Composer/{ComposerId}/exportelc, with ComposerId bound by name onto the
        /// ExportElcQuery.
        /// </summary>
        [HttpGet]
        [Route("{ComposerId}/exportelc")]
        public async Task<IActionResult> GetExport(ExportElcQuery query, CancellationToken token)
        {
            try
            {
                // The result supplies the download bytes (File) and the suggested file name
                // (Name). Passing a name makes the response an attachment download.
                var file = await _exportComposerQuery.HandleAsync(query, token).ConfigureAwait(false);
                // The octet-stream content type marks the response as generic binary, whatever
                // format the bytes actually have.
                return File(file.File, "application/octet-stream", file.Name);
            }
            catch (Exception e)
            {
                return BadRequest(e);
            }
        }

        /// <summary>
        /// This has the same method name as the ELC export. Routing picks it by the exportfulllua
        /// segment, and its parameter type decides that an ExportLuaScriptQuery is bound.
        /// </summary>
        [HttpGet]
        [Route("{ComposerId}/exportfulllua")]
        public async Task<IActionResult> GetExport(ExportLuaScriptQuery query, CancellationToken token)
        {
            var file = await _getLuaScript.HandleAsync(query, token).ConfigureAwait(false);
            // A null result is answered with 404. Unlike the ELC export, this action has no
            // try/catch, so exceptions from the handler leave the action unhandled.
            if (file is null)
            {
                return NotFound();
            }

            // On LuaScriptResponse the bytes live in Data, not File as on the ELC response.
            return File(file.Data, "application/octet-stream", file.Name);
        }

        /// <summary>
        /// The :guid constraint means a non-GUID id does not match this route, so such a request
        /// never reaches the checks below. The upload is bound from a multipart form file whose
        /// field name matches the parameter name, file.
        /// </summary>
        [HttpPost("{aggregateId:guid}/import")]
        public async Task<IActionResult> Post(Guid aggregateId, IFormFile file)
        {
            // This is null when the request carried no form file under that field name. The reply
            // is a 400 whose body is a failed CommandResult shaped like a validation failure, so
            // clients can handle it like a rejected command.
            if (file == null)
            {
                return BadRequest(new CommandResult
                {
                    AggregateId = aggregateId,
                    IsSuccessful = false,
                    ValidationResults = new List<ValidationResult>
                    {
                        new()
                        {
                            // PropertyName points the client at the import file-name field.
                            // ErrorCode ImportComposer_1 marks the missing-file case, and
                            // ImportComposer_2 below marks the empty-file case.
                            PropertyName = "ImportElcFileName",
                            Severity = ValidationErrorEnumeration.Error,
                            ErrorCode = "ImportComposer_1",
                            ErrorMessage = $"No filename selected."
                        }
                    }
                });
            }

            // A file part can be present yet hold zero bytes, as when an empty file is chosen; it
            // is rejected before any stream is opened.
            if (file.Length == 0)
            {
                return BadRequest(new CommandResult
                {
                    AggregateId = aggregateId,
                    IsSuccessful = false,
                    ValidationResults = new List<ValidationResult>
                    {
                        new()
                        {
                            PropertyName = "ImportElcFileName",
                            Severity = ValidationErrorEnumeration.Error,
                            ErrorCode = "ImportComposer_2",
                            ErrorMessage = $"Selected file is empty."
                        }
                    }
                });
            }

            // The whole upload is read into a byte array in memory before dispatch, so memory use
            // here grows with the size of the file.
            var data = file.OpenReadStream().ToByteArray();
            // This is the only action that builds its command itself. The id comes from the route
            // and a fresh CorrelationId is generated per request, so two imports of the same file
            // get different correlation ids.
            var command = new ImportComposer
            {
                File = data, AggregateId = aggregateId, CorrelationId = Guid.NewGuid()
            };

            // Any check of the file's contents is left to command handling; this method only
            // checks that a file is present and its length is not zero.
            var response = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(response);
        }
        #endregion

        #region Step

        /// <summary>
        /// PUT on .../steps adds a step to the composer named in the route. As with every step
        /// endpoint, the command comes only from the body.
        /// </summary>
        [HttpPut("{AggregateId}/steps")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateComposerStep command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Step routes nest the step id under the composer id. Both ids must also be sent in the
        /// body, because nothing copies them from the route.
        /// </summary>
        [HttpPost("{AggregateId}/steps/{ComposerStepId}/name")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] RenameComposerStep command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// This is a composer-level change placed in the Step region; its route has no step id.
        /// </summary>
        [HttpPost("{AggregateId}/safetylimits")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeSafetyLimits command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Changing the description is mapped to POST even though the method is named Put.
        /// </summary>
        [HttpPost("{AggregateId}/description")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] ChangeComposerDescription command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Changing a step's type uses the same body-bound dispatch as every other step-property
        /// endpoint.
        /// </summary>
        [HttpPost("{AggregateId}/steps/{ComposerStepId}/steptype")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepType command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/value")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepValue command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/recording")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepRecordingCriteria command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Position changes are split into two commands, one per direction, and each is its own
        /// POST with no value in the route.
        /// </summary>
        [HttpPost("{AggregateId}/steps/{ComposerStepId}/decrement")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] DecrementComposerStepPosition command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/increment")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] IncrementComposerStepPosition command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/electrode")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] SetElectrodeModeComposerStep command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// From here to the end of the region, each endpoint changes one property of one step,
        /// named by the last route segment. The endpoints differ only in command type and URL.
        /// </summary>
        [HttpPost("{AggregateId}/steps/{ComposerStepId}/slewrate")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepSlewRate command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/amplitude")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepAmplitude command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/average")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepAverage command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/frequenciesperdecade")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepFrequenciesPerDecade command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/bandwidth")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepBandwidth command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// The currentrange, currentvaluetype and voltagevaluetype endpoints follow the same
        /// pattern: one POST per property, with the new value carried in the command body.
        /// </summary>
        [HttpPost("{AggregateId}/steps/{ComposerStepId}/currentrange")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepCurrentRange command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/fromfrequency")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepFromFrequency command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/tofrequency")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepToFrequency command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/ordermagnitude")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepOrderMagnitude command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/currentvaluetype")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepCurrentValueType command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/voltagevaluetype")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepVoltageValueType command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/differentialcapacity")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeComposerStepDifferentialCapacity command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }
        #endregion

        #region Limits
        /// <summary>
        /// Limits nest under a step. PUT .../limits creates a limit, while the change and delete
        /// endpoints address an existing limit by {LimitId}.
        /// </summary>
        [HttpPut("{AggregateId}/steps/{ComposerStepId}/limits")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateLimit command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpPost("{AggregateId}/steps/{ComposerStepId}/limits/{LimitId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeLimit command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Like the other deletes, this binds its command from the body, so callers must send a
        /// JSON body with the DELETE even though the ids appear in the URL.
        /// </summary>
        [HttpDelete("{AggregateId}/steps/{ComposerStepId}/limits/{LimitId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteLimit command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Limit conditions nest one level deeper, under a limit. The limitCondition segment is
        /// camel-cased unlike the other segments, but route matching is case-insensitive, so the
        /// casing does not matter to callers.
        /// </summary>
        [HttpPut("{AggregateId}/steps/{ComposerStepId}/limits/{LimitId}/limitCondition")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateLimitCondition command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// This is the deepest route, with four ids; all of them must be repeated in the
        /// ChangeLimitCondition body.
        /// </summary>
        [HttpPost("{AggregateId}/steps/{ComposerStepId}/limits/{LimitId}/limitCondition/{LimitConditionId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeLimitCondition command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        [HttpDelete("{AggregateId}/steps/{ComposerStepId}/limits/{LimitId}/limitCondition/{LimitConditionId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteLimitCondition command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        #endregion

        /// <summary>
        /// Step deletion sits outside the regions even though it acts on a step. It shares its
        /// template prefix with the step-property routes but has no further segment, so only a
        /// DELETE on .../steps/{ComposerStepId} reaches it.
        /// </summary>
        [HttpDelete("{AggregateId}/steps/{ComposerStepId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteComposerStep command)
        {
            var result = await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
            return ToActionResult(result);
        }
    }
}
