/*
 * Carries out temperature-controller requests from the controller runtime by passing them to the
 * temperature controller manager. Before each create-or-connect call it converts the device DTO
 * enums to domain enums and builds a display name for each chamber. Calls for several chambers run
 * one at a time, each awaited before the next. Deletion has two forms: one call per listed chamber
 * id, or a single call with a null chamber id when no list is given.
 */
using NorraVio.Device.Messages.Controllers;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

namespace SollaRix.Server.Domain.CrossDomain;

public class ControllerTemperatureControllerCrossDomainService : IControllerTemperatureControllerCrossDomainService
{
    /// <summary>
    /// This manager is the only dependency, and every public method ends in a call to it.
    /// </summary>
    private readonly ITemperatureControllerManager _temperatureControllerManager;

    public ControllerTemperatureControllerCrossDomainService(
        ITemperatureControllerManager temperatureControllerManager)
    {
        _temperatureControllerManager = temperatureControllerManager;
    }

    /// <summary>
    /// Each mapped chamber is handled in turn, one awaited call at a time, so a failure stops the
    /// rest. A chamber is named after the device controller except for some non-I16Chamber types. An
    /// unknown assignment mode or type throws ArgumentOutOfRangeException before the manager is
    /// called.
    /// </summary>
    public async Task EnsureBuiltinTemperatureControllerExistAndConnectedAsync(
        Guid controllerId, string controllerName,
        List<MappedTemperatureController> chambers,
        ICommandContext context)
    {
        foreach (var temperatureController in chambers)
        {
            // The name and both enum mappings are evaluated as arguments for the current chamber.
            // When one of them throws, the chambers earlier in the list have already been passed
            // to the manager.
            await _temperatureControllerManager
                .EnsureBuiltinTemperatureControllerExistAndIsConnectedAsync(
                    controllerId, controllerName, temperatureController.TemperatureControllerId,
                    GenerateTemperatureControllerName(controllerName, temperatureController),
                    MapToDomain(temperatureController.AssignmentMode), MapToDomain(temperatureController.Type),
                    context)
                .ConfigureAwait(false);
        }
    }
    
    private string GenerateTemperatureControllerName(string controllerName, MappedTemperatureController temperatureController)
    {
        // I16Chamber chambers (the device names each one "Chamber") always get the controller name
        // as a prefix, for example "Rig1" and "Chamber" give "Rig1 Chamber".
        if (temperatureController.Type == TemperatureControllerTypeDto.I16Chamber)
        {
            return $"{controllerName} {temperatureController.TemperatureControllerName}";
        }

        return string.IsNullOrWhiteSpace(temperatureController.TemperatureControllerName)
            ? $"{controllerName} - {temperatureController.TemperatureControllerName}"
            : temperatureController.TemperatureControllerName;
    }

    private static TemperatureControllerAssignmentModeDto MapToDto(TemperatureControllerAssignmentMode mode)
    {
        return mode switch
        {
            TemperatureControllerAssignmentMode.Automatic => TemperatureControllerAssignmentModeDto.Automatic,
            TemperatureControllerAssignmentMode.Manual => TemperatureControllerAssignmentModeDto
                .Manual,
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
        };
    }

    /// <summary>
    /// Automatic and Manual map one-to-one. Any other value, such as an integer cast to the DTO
    /// enum that has no named member, throws.
    /// </summary>
    private static TemperatureControllerAssignmentMode MapToDomain(TemperatureControllerAssignmentModeDto modeDto)
    {
        return modeDto switch
        {
            TemperatureControllerAssignmentModeDto.Automatic =>
                TemperatureControllerAssignmentMode.Automatic,
            TemperatureControllerAssignmentModeDto.Manual =>
                TemperatureControllerAssignmentMode.Manual,
            _ => throw new ArgumentOutOfRangeException(nameof(modeDto), modeDto, null)
        };
    }

    /// <summary>
    /// The three known types map by the same name, for example TempController1 to TempController1.
    /// Any other DTO value throws instead of falling back to a default.
    /// </summary>
    private static TemperatureControllerType MapToDomain(TemperatureControllerTypeDto modeDto)
    {
        return modeDto switch
        {
            TemperatureControllerTypeDto.I16Chamber => TemperatureControllerType.I16Chamber,
            TemperatureControllerTypeDto.TempController1 => TemperatureControllerType.TempController1,
            TemperatureControllerTypeDto.Simulated => TemperatureControllerType.Simulated,
            _ => throw new ArgumentOutOfRangeException(nameof(modeDto), modeDto, null)
        };
    }

    /// <summary>
    /// Only each chamber's id is used here. Name, mode and type are ignored, and an empty list
    /// makes no manager calls.
    /// </summary>
    public async Task EnsureTemperatureControllerDisconnectedAsync(Guid controllerId, List<MappedTemperatureController> chambers)
    {
        foreach (var temperatureController in chambers)
        {
            await _temperatureControllerManager
                .EnsureChamberDisconnectedAsync(controllerId, temperatureController.TemperatureControllerId)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// A null array and an empty array behave differently. Null leads to exactly one manager call
    /// with a null chamber id, while an empty array leads to no calls at all.
    /// </summary>
    public async Task EnsureTemperatureControllerDeletedAsync(Guid controllerId, Guid[]? chamberIds, ICommandContext context)
    {
        if (chamberIds != null)
        {
            foreach (var chamberId in chamberIds)
            {
                await _temperatureControllerManager.EnsureTemperatureControllerDeletedAsync(controllerId, chamberId, context)
                    .ConfigureAwait(false);
            }
        }
        else
        {
            await _temperatureControllerManager.EnsureTemperatureControllerDeletedAsync(controllerId, null, context).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Unlike the per-chamber loops, the whole id array goes to the manager in one call.
    /// </summary>
    public async Task EnsureBuiltinOtherTemperatureControllerDeletedAndConnectedAsync(Guid controllerId, Guid[] existingTemperatureControllerIds, ICommandContext context)
    {
        await _temperatureControllerManager.EnsureBuiltinOtherTemperatureControllerDeletedAndConnectedAsync(controllerId, existingTemperatureControllerIds, context).ConfigureAwait(false);        
    }

    /// <summary>
    /// This is synchronous: it returns whatever the manager returns for the id and does no mapping
    /// of its own.
    /// </summary>
    public string GetTemperatureControllerName(Guid temperatureControllerId)
    {
        return _temperatureControllerManager.GetTemperatureControllerName(temperatureControllerId);
    }
}
