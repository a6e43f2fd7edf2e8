/*
 * Runs controller updates and password checks as command handlers, handing each to the injected
 * update executor along with the host, a user and a password, which fall back to default values
 * when absent. Both handlers turn the outcome into a command result. True gives Ok and false gives
 * a custom failure. An AuthenticationException becomes a validation failure on the Password field,
 * and any other exception becomes a general failure.
 */
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.Controller.Versions
{
    public class ControllerUpdaterService
        : ICommandHandler<UpdateControllerCommand>,
        ICommandHandler<CheckIsPasswordValidForUpdateOfControllerCommand>
    {
        /// <summary>
        /// The one collaborator shared by both handlers; it does the actual update and password
        /// work against the controller.
        /// </summary>
        private readonly IControllerUpdateExecution _updater;

        public ControllerUpdaterService(IControllerUpdateExecution updater)
        {
            _updater = updater;
        }

        public async Task<ICommandResult> HandleAsync(CommandContext<UpdateControllerCommand> context)
        {
            var cmd = context.Command;

            try
            {
                // Version.Parse runs before the update call, so a TargetVersion such as "2.1"
                // parses, but "abc" or null throws and ends in the general Fail branch without
                // reaching the executor.
                bool ok = await _updater.UpdateControllerAsync(
                    new ControllerAccess(
                        cmd.Hostname,
                        cmd.User.OrIfNullOrWhiteSpace("controlleradmin"),
                        cmd.Password.OrIfNullOrWhiteSpace("changeit")),
                        Version.Parse(cmd.TargetVersion))
                    .ConfigureAwait(false);

                return ok
                    ? CommandResult.Ok()
                    : CommandResult.CustomFail("Update PAT-Testers failed. Check logs.");
            }
            catch (AuthenticationException)
            {
                // A rejected login is reported as a validation error on the Password property
                // rather than as a generic failure.
                return CommandResult.ValidationFailed(
                    "Authentication failed, please check password",
                    nameof(UpdateControllerCommand),
                    nameof(UpdateControllerCommand.Password));
            }
            catch (Exception ex)
            {
                return CommandResult.Fail(ex, "Update PAT-Testers failed.");
            }
        }

        public async Task<ICommandResult> HandleAsync(CommandContext<CheckIsPasswordValidForUpdateOfControllerCommand> context)
        {
            var cmd = context.Command;

            try
            {
                // Unlike the update handler, ?? substitutes the defaults only for null, so an
                // empty or whitespace user or password is passed on unchanged.
                bool ok = await _updater.IsPasswordValidAsync(
                    new ControllerAccess(
                        cmd.Hostname,
                        cmd.User ?? "controlleradmin",
                        cmd.Password ?? "changeit"))
                    .ConfigureAwait(false);

                return ok
                    ? CommandResult.Ok()
                    : CommandResult.CustomFail("Password check failed. Check logs.");
            }
            catch (AuthenticationException)
            {
                return CommandResult.ValidationFailed(
                    "Authentication failed, please check password",
                    nameof(UpdateControllerCommand),
                    nameof(UpdateControllerCommand.Password));
            }
            catch (Exception ex)
            {
                return CommandResult.Fail(ex, "Password check failed.");
            }
        }
    }
}
