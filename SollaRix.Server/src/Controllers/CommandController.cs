/*
 * Runs commands sent over HTTP: the route names a command type, the body holds its JSON, and an
 * optional API version limits which types are available and which JSON options apply.
 * ResolveCommand turns the name and body into a typed command, the shared executor runs it, and
 * the outcome becomes a result DTO. Failures while reading, resolving or handling are returned as
 * error DTOs rather than thrown. The blocking variant does the same, and when a command is
 * accepted as a background job it polls the job's status through the same executor until the job
 * finishes or the request is cancelled.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.Json;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Configurations;
using Microsoft.AspNetCore.Mvc;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Integration;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Controllers.Helpers;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Queries;


namespace SollaRix.Server.Controllers
{
    /// <summary>
    /// Under the first route there is no version segment, so the version parameter is null and the
    /// command is handled as internal.
    /// </summary>
    [ApiController]
    [LogCommandFilter]
    [Route("api/command")]
    [Route("api/{version}/command")]
    /// <summary>
    /// Universal service for processing nearly all client requests in common schema:
    /// Tell us the type and method... we will handle it.
    /// </summary>
    public class CommandController : ControllerBase
    {
        /// <summary>
        /// Handles typeless requests by finding the appropriate handler based on the request's type name.
        /// </summary>
        private readonly ICommandExecutor _commandHandlerFinder;

        public CommandController(ICommandExecutor commandHandlerFinder)
        {
            _commandHandlerFinder = commandHandlerFinder;
        }

        /// <summary>
        /// Proxy endpoint which is able to execute any type command to concrete typed command handler.
        /// </summary>
        /// <param name="requestType">Full name of given command type to handle.</param>
        /// <returns>Command result.</returns>
        [HttpPost("{requestType}")]
        [ApiExplorerSettings(IgnoreApi = true)]// we dont wanna cluster swagger with this
        public async Task<ICommandResultDto> Post(string requestType, string version, CancellationToken token)
        {
            // A version that is given must be one of the known names; an empty version skips this
            // check.
            if (!string.IsNullOrWhiteSpace(version) && !IsKnownApiVersion(version))
            {
                return Result.CustomFail<ICommandResultDto>("Unsupported api version " + version).ToCommandResultDto();
            }

            string commandJson;
            try
            {
                // The whole body is read as one string before any type lookup, and a failed read
                // becomes an error DTO.
                using (var bodyReader = new StreamReader(HttpContext.Request.Body))
                {
                    commandJson = await bodyReader.ReadToEndAsync(token).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                return Result.Fail<ICommandResultDto>(e, "Failed reading http body").ToCommandResultDto();
            }

            // Resolution failures are returned directly, so the executor only receives a
            // successfully deserialized command.
            var resolvedCommandResult = ResolveCommand(commandJson, requestType, version);
            if (resolvedCommandResult.HasError)
            {
                return resolvedCommandResult.ToCommandResultDto();
            }

            try
            {
                // Exceptions from the handler are caught and reported with the requested type
                // name, so the client still receives a result DTO.
                var commandResult = await (_commandHandlerFinder.ExecuteTypelessAsync(resolvedCommandResult.Value, token)).ConfigureAwait(false);
                return commandResult.ToCommandResultDto();
            }
            catch (Exception e)
            {
                return Result.Fail<ICommandResultDto>(e, "Failed handling " + requestType).ToCommandResultDto();
            }
        }

        /// <summary>
        /// Proxy endpoint which executes any command and blocks until accepted background jobs are finished.
        /// </summary>
        /// <param name="requestType">Full name of given command type to handle.</param>
        /// <param name="version">Requested api version.</param>
        /// <param name="token">Request cancellation token.</param>
        /// <returns>Command result.</returns>
        [HttpPost("{requestType}/blocking")]
        [ApiExplorerSettings(IgnoreApi = true)]
        public async Task<ICommandResultDto> PostBlocking(string requestType, string version, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(version) && !IsKnownApiVersion(version))
            {
                return Result.CustomFail<ICommandResultDto>("Unsupported api version " + version).ToCommandResultDto();
            }

            string commandJson;
            try
            {
                using (var bodyReader = new StreamReader(HttpContext.Request.Body))
                {
                    commandJson = await bodyReader.ReadToEndAsync(token).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                return Result.Fail<ICommandResultDto>(e, "Failed reading http body").ToCommandResultDto();
            }

            var resolvedCommandResult = ResolveCommand(commandJson, requestType, version);
            if (resolvedCommandResult.HasError)
            {
                return resolvedCommandResult.ToCommandResultDto();
            }

            ICommandResultDto commandResultDto;
            try
            {
                // The steps up to here match Post; only the handling of an accepted result
                // differs.
                var commandResult = await _commandHandlerFinder.ExecuteTypelessAsync(resolvedCommandResult.Value, token).ConfigureAwait(false);
                commandResultDto = commandResult.ToCommandResultDto();
            }
            catch (Exception e)
            {
                return Result.Fail<ICommandResultDto>(e, "Failed handling " + requestType).ToCommandResultDto();
            }

            // Any result other than an accepted background job, errors included, is returned at
            // once.
            if (!(commandResultDto is AcceptedCommandResultDto acceptedCommandResultDto))
            {
                return commandResultDto;
            }

            // The accepted result carries the job's operation id, which the poll uses to query its
            // status.
            return await WaitForBackgroundJobResultAsync(acceptedCommandResultDto.Operation.Id, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Resolves concrete command type, validates it and deserializes its payload.
        /// </summary>
        /// <param name="json">Request json payload.</param>
        /// <param name="requestType">Requested command type name.</param>
        /// <returns>Resolved strongly typed command.</returns>
        private static Result<ICommand> ResolveCommand(string json, string requestType, string version)
        {
            // Without a version the type cache is searched as "internal", but the availability
            // check below runs only for an explicit version.
            var resolvedVersion = string.IsNullOrWhiteSpace(version) ? "internal" : version;

            Type? type;
            try
            {
                type = QueryCommandTypeCache.GetCommandTypeByName(requestType, resolvedVersion);
            }
            catch (Exception e)
            {
                return Result.Fail<ICommand>(e, "Failed resolving type " + requestType);
            }

            // Rejects a resolved type that IsTypeForApiVersion does not accept for the requested
            // version.
            if (!string.IsNullOrWhiteSpace(version) && !type.IsTypeForApiVersion(version))
            {
                return Result.CustomFail<ICommand>("Command " + requestType + " is not available for api version " + version);
            }

            try
            {
                // Internal calls deserialize with JsonOptionsProvider.Options, and versioned calls
                // with JsonOptionsProvider.Strict.
                var jsonSerializerOptions = resolvedVersion == "internal"
                    ? JsonOptionsProvider.Options
                    : JsonOptionsProvider.Strict;
                //deserialize command from request json
                var command = JsonSerializer.Deserialize(json, type, jsonSerializerOptions);
                // A body that deserializes to null, such as the JSON literal null, is a failure. A
                // type that is not an ICommand fails the cast and is reported by the catch below.
                return command == null
                    ? Result.CustomFail<ICommand>("Failed deserializing to " + requestType)
                    : Result.Ok((ICommand)command);
            }
            catch (Exception e)
            {
                return Result.Fail<ICommand>(e, "Failed deserializing " + requestType);
            }
        }

        private async Task<ICommandResultDto> WaitForBackgroundJobResultAsync(Guid operationId, CancellationToken token)
        {
            // Each round waits 500 ms, asks for the job status, and waits another 1000 ms if the
            // job is unfinished, so the status is checked roughly every 1.5 seconds.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(500, token).ConfigureAwait(false);

                    var getStatusQuery = new GetBackgroundJobIntegrationQuery
                    {
                        BackgroundJobId = operationId
                    };
                    var backgroundJobResult = await _commandHandlerFinder.ExecuteTypelessQueryAsync(getStatusQuery, token).ConfigureAwait(false);

                    // The query result may arrive wrapped in a single-result object or as the job
                    // DTO itself. Anything else yields null, which counts as unfinished and keeps
                    // the loop polling.
                    var objectResult = backgroundJobResult is ISingleResult singleResult
                        ? singleResult.ObjectResult as IntegrationBackgroundJobDto
                        : backgroundJobResult as IntegrationBackgroundJobDto;

                    // A set FinishedOn marks completion, and the job's Result is mapped to the
                    // matching command result DTO.
                    if (objectResult?.FinishedOn.HasValue == true)
                    {
                        return MapBackgroundJobResult(objectResult.Result);
                    }

                    await Task.Delay(1000, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // Only cancellation of this request's token ends the loop quietly; other
                    // exceptions, including one thrown by MapBackgroundJobResult, leave the
                    // method.
                    break;
                }
            }

            // Reached only after cancellation, so a cancelled wait answers with an error DTO
            // instead of throwing.
            return new ErrorCommandResultDto
            {
                Reason = new ReasonDto
                {
                    Messages = new[]
                    {
                        new ReasonMessagesDto
                        {
                            Message = "Blocking wait cancelled",
                            Severity = Utils.Common.Validation.ValidationErrorEnumeration.Error
                        }
                    }
                }
            };
        }

        private static ICommandResultDto MapBackgroundJobResult(IIntegrationBackgroundJobResultDto result)
        {
            // Success and entity results keep their reason, and a fail result without a reason
            // gets a generic error message. A download result becomes an empty success, and a null
            // or unrecognized result throws NotSupportedException.
            return result switch
            {
                IntegrationBackgroundJobSuccessResultDto successResult => new SuccessCommandResultDto
                {
                    Reason = successResult.Reason
                },
                IntegrationBackgroundJobEntityResultDto entityResult => new EntityCommandResultDto
                {
                    EntityId = entityResult.EntityId,
                    Reason = entityResult.Reason
                },
                IntegrationBackgroundJobFailResultDto failResult => new ErrorCommandResultDto
                {
                    Reason = failResult.Reason ?? new ReasonDto
                    {
                        Messages = new[]
                        {
                            new ReasonMessagesDto
                            {
                                Message = "Background job failed",
                                Severity = Utils.Common.Validation.ValidationErrorEnumeration.Error
                            }
                        }
                    }
                },
                IntegrationBackgroundJobDownloadResultDto _ => new SuccessCommandResultDto(),
                _ => throw new NotSupportedException("Unknown background job result type: " + result?.GetType().Name)
            };
        }

        private static bool IsKnownApiVersion(string version)
        {
            // The comparison is exact and case-sensitive, so only these two spellings are
            // accepted.
            return version == "internal" || version == "integration-v1-alpha";
        }
    }
}
