/*
 * Forwards script-execution messages received from a controller to a cross-domain service,
 * choosing the service method by the runtime type of the event's Data. CanHandle and HandleAsync
 * recognise the same three payload types, so a payload that passes CanHandle always matches a case
 * in HandleAsync. HandleControllerUpAsync is a separate entry point that reports a controller
 * coming up by its settings Id.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using NorraVio.Device.Messages.Scripts;

namespace SollaRix.Server.Domain.Controller.Runtime.States.ScriptExecutions
{
    public class ScriptExecutionHandler
    {
        private IControllerScriptExecutionCrossDomainService _controllerScriptExecutionCrossDomainService;

        public ScriptExecutionHandler(IControllerScriptExecutionCrossDomainService controllerScriptExecutionCrossDomainService)
        {
            _controllerScriptExecutionCrossDomainService = controllerScriptExecutionCrossDomainService;
        }

        public bool CanHandle(ControllerEventArgs controllerEventArgs)
        {
            // Type patterns never match null, so a null Data falls to the discard arm and yields
            // false.
            return controllerEventArgs.Data switch
            {
                ScriptExecutionsOverviewDto => true,
                ScriptExecutionOverviewDto => true,
                NewExportDataDto => true,
                _ => false
            };
        }

        public async Task HandleControllerUpAsync(RuntimeController runtimeController)
        {
            await _controllerScriptExecutionCrossDomainService.HandleControllerUpAsync(runtimeController.ControllerSettings.Id).ConfigureAwait(false);
        }

        public async Task HandleAsync(ControllerEventArgs controllerEventArgs, RuntimeController runtimeController)
        {
            switch (controllerEventArgs.Data)
            {
                // Export data is forwarded without the controller Id that the other two cases add.
                case NewExportDataDto newExportDataDto:
                    await _controllerScriptExecutionCrossDomainService.HandleDataAsync(newExportDataDto).ConfigureAwait(false);
                    break;
                // The plural overview goes to the lost-and-updated handler, while the singular
                // type below goes to the single-update handler.
                case ScriptExecutionsOverviewDto scriptExecutionOverviewDto:
                    await _controllerScriptExecutionCrossDomainService.HandleLostAndUpdatedScriptExecutionsAsync(runtimeController.ControllerSettings.Id, scriptExecutionOverviewDto).ConfigureAwait(false);
                    break;
                case ScriptExecutionOverviewDto scriptExecutionOverviewDto:
                    await _controllerScriptExecutionCrossDomainService.HandleScriptExecutionUpdateAsync(runtimeController.ControllerSettings.Id, scriptExecutionOverviewDto).ConfigureAwait(false);
                    break;
                default:
                    // Reached only for a payload that CanHandle would reject, and the message
                    // names the payload's full runtime type.
                    throw new NotSupportedException($"Can not map type {controllerEventArgs.Data.GetType().FullName}");
            }
        }
    }
}
