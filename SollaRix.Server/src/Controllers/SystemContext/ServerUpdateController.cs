/*
 * Exposes server maintenance over api/ServerUpdate: reading the current version, checking for a
 * newer one, updating, factory reset and restart. Version requests go through one single-query
 * handler typed by the IHandleGetNoSingleQuery alias. The three other POST operations each build a
 * command that carries the caller's rootPassword and hand it to their own command handler. Every
 * action is marked AllowAnonymous, so none requires an authenticated user. Only the version check
 * maps a failure, turning an AuthenticationException into a 401.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.FactoryReset;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerRestart;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerUpdate.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.ServerUpdate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using IHandleGetNoSingleQuery = SollaRix.Server.Contract.Infrastructure.Queries.Queries.IHandleSingleQuery<SollaRix.Server.Services.Contexts.SystemContext.Queries.ServerUpdate.GetCurrentServerVersion, SollaRix.Server.Services.Contexts.SystemContext.Queries.ServerUpdate.CurrentServerVersion>;

namespace SollaRix.Server.Controllers.SystemContext
{

    [Produces("application/json")]
    [Route("api/[controller]")]
    public class ServerUpdateController : ControllerBase
    {
        private readonly IHandleCommand<UpdateServerCommand> _updateCommandHandler;
        private readonly IHandleCommand<FactoryResetCommand> _resetCommandHandler ;
        private readonly IHandleCommand<ServerRestartCommand> _restartCommandHandler;
        private readonly IHandleGetNoSingleQuery _versionQuery;

        public ServerUpdateController(IHandleCommand<UpdateServerCommand> updateCommandHandler, IHandleCommand<FactoryResetCommand> resetCommandHandler, IHandleCommand<ServerRestartCommand> restartCommandHandler, IHandleGetNoSingleQuery versionQuery)
        {
            _updateCommandHandler = updateCommandHandler;
            _resetCommandHandler = resetCommandHandler;
            _restartCommandHandler = restartCommandHandler;
            _versionQuery = versionQuery;
        }

        /// <summary>
        /// GET api/ServerUpdate/version sends a GetCurrentServerVersion with default property
        /// values, so unlike checkForVersion it leaves CheckForNewVersion unset.
        /// </summary>
        [HttpGet("version")]
        [AllowAnonymous]
        public async Task<IActionResult> GetVersion(CancellationToken token)
        {
            var response = await _versionQuery
                .HandleAsync(new GetCurrentServerVersion(), token)
                .ConfigureAwait(false);

            var values = response;

            return ToActionResult(values);
        }

        /// <summary>
        /// rootPassword has no source attribute, so it binds from form, route or query-string
        /// values. Setting CheckForNewVersion sends the same handler that GetVersion uses a request
        /// that also carries the password.
        /// </summary>
        [HttpPost("checkForVersion")]
        [Produces(typeof(UnauthorizedResult))]
        [AllowAnonymous]
        public async Task<IActionResult> CheckForVersion(string rootPassword,CancellationToken token)
        {
            try
            {
                var response = await _versionQuery
                    .HandleAsync(new GetCurrentServerVersion { CheckForNewVersion = true , CheckForNewVersionRootPassword = rootPassword}, token)
                    .ConfigureAwait(false);

                var values = response;

                return ToActionResult(values);
            }
            catch (AuthenticationException )
            {
                return Unauthorized();
            }

        }

        /// <summary>
        /// factoryReset and rootPassword are copied into one UpdateServerCommand. No
        /// CancellationToken is passed, so the handler runs without the request's abort signal.
        /// </summary>
        [HttpPost("update")]
        [AllowAnonymous]
        public async Task<IActionResult> Update(string rootPassword, bool factoryReset)
        {
            var result = await _updateCommandHandler.HandleAsync(new UpdateServerCommand
            {
                FactoryReset = factoryReset,
                RootPassword = rootPassword
            }).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Only the password is sent, in a FactoryResetCommand. Whatever the handler reports is
        /// returned through ToActionResult, with no exception mapping in this action.
        /// </summary>
        [HttpPost("reset")]
        [AllowAnonymous]
        public async Task<IActionResult> Reset( string rootPassword)
        {
            var result = await _resetCommandHandler.HandleAsync(new FactoryResetCommand
            {
                RootPassword = rootPassword
            }).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Follows the reset pattern with a ServerRestartCommand, and ToActionResult is called only
        /// after the handler's task completes.
        /// </summary>
        [HttpPost("restart")]
        [AllowAnonymous]
        public async Task<IActionResult> Restart(string rootPassword)
        {
            var result = await _restartCommandHandler.HandleAsync(new ServerRestartCommand
            {
                RootPassword = rootPassword
            }).ConfigureAwait(false);
            return ToActionResult(result);
        }

    }
}
