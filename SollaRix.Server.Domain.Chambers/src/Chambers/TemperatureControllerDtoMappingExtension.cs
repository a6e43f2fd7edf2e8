/*
 * Converts the chamber temperature-controller models into their DTO shapes, and back again for the
 * configuration types. Interfaces with several implementations, such as the connection and the
 * script reference, go through a switch on the concrete type that forwards to a typed overload.
 * Any type or enum value without a case throws instead of returning a default. Enums are mapped
 * member by member, so the model and DTO enums never need to share numeric values. The runtime
 * overload also picks out, from a shared list of queued requests, the ones that belong to this
 * controller.
 */
using System.Linq;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Chambers.ChamberControlScripts;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Domain.Chambers.Chambers
{
    public static class TemperatureControllerDtoMappingExtension
    {
        /// <summary>
        /// The queued requests cover all controllers and are filtered by this controller's id,
        /// keeping their original order. For example, with requests for A, B and A, the DTO for A
        /// gets two entries and the DTO for B gets one. A controller with no match gets an empty
        /// array. A null LastTemperature or SetPoint becomes a null DTO member through the
        /// conditional access.
        /// </summary>
        public static RuntimeTemperatureControllerDto ToDto(this RuntimeTemperatureController temperatureController, QueuedTemperatureRequest[] queuedTemperatureRequests)
        {
            return new RuntimeTemperatureControllerDto
            {
                Id = temperatureController.TemperatureController.Id,
                TemperatureController = temperatureController.TemperatureController.ToDto(),
                LastTemperature = temperatureController.LastTemperature?.ToDto(),
                SetPoint = temperatureController.SetPoint?.ToDto(),
                IsConnected = temperatureController.IsConnected,
                ErrorReason = temperatureController.ErrorReason.ToReasonDto(),
                QueuedTemperatureRequests = queuedTemperatureRequests.Where(i => i.TemperatureControllerId == temperatureController.TemperatureController.Id).Select(ToDto).ToArray()
            };
        }

        /// <summary>
        /// Copies every field unchanged. It is used as the method group in the Select of the
        /// runtime mapping above.
        /// </summary>
        public static QueuedTemperatureRequestDto ToDto(this QueuedTemperatureRequest request)
        {
            return new QueuedTemperatureRequestDto
            {
                 ExperimentId = request.ExperimentId,
                 ExperimentName = request.ExperimentName,
                 TestCellId = request.TestCellId,
                 TestCellTag = request.TestCellTag,
                 ScriptExecutionId = request.ScriptExecutionId,
                 RequestedAt = request.RequestedAt,
                 SetPointTemperature = request.SetPointTemperature,
                 MaximumSlope = request.MaximumSlope,
            };
        }

        public static TemperatureControllerSetPointDto ToDto(this TemperatureControllerSetPoint controllerSetPoint)
        {
            return new TemperatureControllerSetPointDto
            {
                Time = controllerSetPoint.Time,
                Temperature = controllerSetPoint.Temperature,
                MaximumSlope = controllerSetPoint.MaximumSlope
            };
        }

        public static TemperatureControllerTemperatureResultDto ToDto(this TemperatureControllerTemperatureResult temperatureControllerTemperature)
        {
            return new TemperatureControllerTemperatureResultDto
            {
                Time = temperatureControllerTemperature.Time,
                CurrentTemperature = temperatureControllerTemperature.CurrentTemperature
            };
        }

        /// <summary>
        /// Same fields as the plain temperature DTO plus the logs of a test read. The logs array is
        /// attached as given, not copied.
        /// </summary>
        public static TemperatureControllerTestTemperatureGetResultDto ToTestDto(this TemperatureControllerTemperatureResult temperatureControllerTemperature, string[] logs)
        {
            return new TemperatureControllerTestTemperatureGetResultDto
            {
                Time = temperatureControllerTemperature.Time,
                CurrentTemperature = temperatureControllerTemperature.CurrentTemperature,
                Logs = logs
            };
        }

        /// <summary>
        /// Connection and Script go through the interface overloads, so the concrete connection or
        /// script type decides which DTO type is produced.
        /// </summary>
        public static TemperatureControllerDto ToDto(this TemperatureController temperatureController)
        {
            return new TemperatureControllerDto
            {
                Id = temperatureController.Id,
                Name = temperatureController.Name,
                Description = temperatureController.Description,
                Connection = temperatureController.Connection.ToDto(),
                Script = temperatureController.TemperatureControlScript.ToDto()
            };
        }

        /// <summary>
        /// Settings are converted by a ToDto overload for their own type, so the script DTO nests a
        /// converted settings object.
        /// </summary>
        public static TemperatureControlScriptDto ToDto(this TemperatureControlScript temperatureControlScript)
        {
            return new TemperatureControlScriptDto
            {
                Id = temperatureControlScript.Id,
                Name = temperatureControlScript.Name,
                Description = temperatureControlScript.Description,
                Lua = temperatureControlScript.Lua,
                Settings = temperatureControlScript.Settings.ToDto(),
                IsBuiltin = temperatureControlScript.IsBuiltin
            };
        }
        
        /// <summary>
        /// The pattern variable names api and main are only local bindings. A null model matches
        /// neither type pattern and falls to the discard arm, so it throws ArgumentException like
        /// an unknown type.
        /// </summary>
        public static ITemperatureControlScriptReferenceDto ToDto(this ITemperatureControlScriptReference model)
        {
            return model switch
            {
                TemperatureControlScriptReference api => api.ToDto(),
                BuiltInTemperatureControlScriptReference main => main.ToDto(),
                _ => throw new System.ArgumentException("Unknown ITemperatureControlScriptReference type", nameof(model))
            };
        }

        public static TemperatureControlScriptReferenceDto ToDto(this TemperatureControlScriptReference model)
        {
            return new TemperatureControlScriptReferenceDto
            {
                TemperatureControlScriptId = model.TemperatureControlScriptId,
                TemperatureControlScriptName = model.TemperatureControlScriptName
            };
        }

        public static BuiltInTemperatureControlScriptReferenceDto ToDto(this BuiltInTemperatureControlScriptReference model)
        {
            return new BuiltInTemperatureControlScriptReferenceDto
            {
                TemperatureControllerType = model.TemperatureControllerType.ToDto()
            };
        }
        
        /// <summary>
        /// Inverse of the built-in reference ToDto. The only content is the controller type,
        /// converted through the enum mapping below.
        /// </summary>
        public static BuiltInTemperatureControlScriptReference ToModel(this BuiltInTemperatureControlScriptReferenceDto dto)
        {
            return new BuiltInTemperatureControlScriptReference
            {
                TemperatureControllerType = dto.TemperatureControllerType.ToModel()
            };
        }
        
        /// <summary>
        /// Dispatch works like the script reference switch. A null connection or an unrecognised
        /// implementation throws ArgumentException.
        /// </summary>
        public static ITemperatureControllerConnectionDto ToDto(this ITemperatureControllerConnection connection)
        {
            return connection switch
            {
                NetworkTemperatureControllerConnection api => api.ToDto(),
                BuiltInTemperatureControllerConnection main => main.ToDto(),
                _ => throw new System.ArgumentException("Unknown temperature controller connection type", nameof(connection))
            };
        }

        public static NetworkTemperatureControllerConnectionDto ToDto(this NetworkTemperatureControllerConnection connection)
        {
            return new NetworkTemperatureControllerConnectionDto
            {
                ConnectionString = connection.ConnectionString
            };
        }

        /// <summary>
        /// Field names differ between model and DTO: TemperatureControllerId becomes
        /// ControllerTemperatureControllerId and TemperatureControllerName becomes
        /// ControllerTemperatureName. The ToModel overload for this DTO reverses exactly this
        /// renaming.
        /// </summary>
        public static BuiltInTemperatureControllerConnectionDto ToDto(this BuiltInTemperatureControllerConnection connection)
        {
            return new BuiltInTemperatureControllerConnectionDto
            {
                ControllerId = connection.ControllerId,
                ControllerName = connection.ControllerName,
                ControllerTemperatureControllerId = connection.TemperatureControllerId,
                ControllerTemperatureName = connection.TemperatureControllerName,
                AssignmentMode = connection.AssignmentMode.ToDto(),
                TemperatureControllerType = connection.TemperatureControllerType.ToDto()
            };
        }

        /// <summary>
        /// Maps by member name rather than by cast. A value outside the declared members, for
        /// example one produced by casting an int, throws ArgumentOutOfRangeException.
        /// </summary>
        public static TemperatureControllerAssignmentModeDto ToDto(this TemperatureControllerAssignmentMode assignmentMode)
        {
            return assignmentMode switch
            {
                TemperatureControllerAssignmentMode.Automatic => TemperatureControllerAssignmentModeDto.Automatic,
                TemperatureControllerAssignmentMode.Manual => TemperatureControllerAssignmentModeDto.Manual,
                _ => throw new System.ArgumentOutOfRangeException(nameof(assignmentMode), assignmentMode, null)
            };
        }

        public static TemperatureControllerAssignmentMode ToModel(this TemperatureControllerAssignmentModeDto assignmentModeDto)
        {
            return assignmentModeDto switch
            {
                TemperatureControllerAssignmentModeDto.Automatic => TemperatureControllerAssignmentMode.Automatic,
                TemperatureControllerAssignmentModeDto.Manual => TemperatureControllerAssignmentMode.Manual,
                _ => throw new System.ArgumentOutOfRangeException(nameof(assignmentModeDto), assignmentModeDto, null)
            };
        }

        /// <summary>
        /// Each of the three model members has exactly one DTO counterpart. Adding a member to
        /// either enum without adding a case here makes that value throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static TemperatureControllerTypeDto ToDto(this TemperatureControllerType temperatureControllerType)
        {
            return temperatureControllerType switch
            {
                TemperatureControllerType.I16Chamber => TemperatureControllerTypeDto.I16Chamber,
                TemperatureControllerType.TempController1 => TemperatureControllerTypeDto.TempController1,
                TemperatureControllerType.Simulated => TemperatureControllerTypeDto.Simulated,
                _ => throw new System.ArgumentOutOfRangeException(nameof(temperatureControllerType), temperatureControllerType, null)
            };
        }

        /// <summary>
        /// Mirror of the type mapping above. Both switches must list the same three members for a
        /// value to round-trip.
        /// </summary>
        public static TemperatureControllerType ToModel(this TemperatureControllerTypeDto temperatureControllerTypeDto)
        {
            return temperatureControllerTypeDto switch
            {
                TemperatureControllerTypeDto.I16Chamber => TemperatureControllerType.I16Chamber,
                TemperatureControllerTypeDto.TempController1 => TemperatureControllerType.TempController1,
                TemperatureControllerTypeDto.Simulated => TemperatureControllerType.Simulated,
                _ => throw new System.ArgumentOutOfRangeException(nameof(temperatureControllerTypeDto), temperatureControllerTypeDto, null)
            };
        }

        /// <summary>
        /// Builds the model from a DTO. A DTO connection or script of an unknown concrete type, or
        /// a null one, throws from the interface switches before the model is created.
        /// </summary>
        public static TemperatureController ToModel(this TemperatureControllerDto temperatureControllerDto)
        {
            return new TemperatureController
            {
                Id = temperatureControllerDto.Id,
                Name = temperatureControllerDto.Name,
                Description = temperatureControllerDto.Description,
                Connection = temperatureControllerDto.Connection.ToModel(),
                TemperatureControlScript = temperatureControllerDto.Script.ToModel()
            };
        }

        /// <summary>
        /// Dispatch mirrors the model-to-DTO switch, so each of the two reference kinds converts
        /// back to its own model type.
        /// </summary>
        public static ITemperatureControlScriptReference ToModel(this ITemperatureControlScriptReferenceDto dto)
        {
            return dto switch
            {
                TemperatureControlScriptReferenceDto api => api.ToModel(),
                BuiltInTemperatureControlScriptReferenceDto main => main.ToModel(),
                _ => throw new System.ArgumentException("Unknown ITemperatureControlScriptReferenceDto type", nameof(dto))
            };
        }

        public static TemperatureControlScriptReference ToModel(this TemperatureControlScriptReferenceDto temperatureControlScriptReferenceDto)
        {
            return new TemperatureControlScriptReference
            {
                TemperatureControlScriptId = temperatureControlScriptReferenceDto.TemperatureControlScriptId, 
                TemperatureControlScriptName = temperatureControlScriptReferenceDto.TemperatureControlScriptName
            };
        }

        /// <summary>
        /// A null or unknown connection DTO falls to the discard arm and throws ArgumentException.
        /// </summary>
        public static ITemperatureControllerConnection ToModel(this ITemperatureControllerConnectionDto connectionDto)
        {
            return connectionDto switch
            {
                NetworkTemperatureControllerConnectionDto api => api.ToModel(),
                BuiltInTemperatureControllerConnectionDto main => main.ToModel(),
                _ => throw new System.ArgumentException("Unknown ITemperatureControllerConnectionDto type", nameof(connectionDto))
            };
        }

        public static NetworkTemperatureControllerConnection ToModel(this NetworkTemperatureControllerConnectionDto connectionDto)
        {
            return new NetworkTemperatureControllerConnection
            {
                ConnectionString = connectionDto.ConnectionString
            };
        }
        
        /// <summary>
        /// Reverses the renaming done by the built-in connection ToDto. Assignment mode and
        /// controller type are converted through their enum mappings, which throw on unknown
        /// values.
        /// </summary>
        public static BuiltInTemperatureControllerConnection ToModel(this BuiltInTemperatureControllerConnectionDto connectionDto)
        {
            return new BuiltInTemperatureControllerConnection
            {
                ControllerId = connectionDto.ControllerId,
                ControllerName = connectionDto.ControllerName,
                TemperatureControllerId = connectionDto.ControllerTemperatureControllerId,
                TemperatureControllerName = connectionDto.ControllerTemperatureName,
                AssignmentMode = connectionDto.AssignmentMode.ToModel(),
                TemperatureControllerType = connectionDto.TemperatureControllerType.ToModel()
            };
        }

        /// <summary>
        /// Builds a lightweight reference holding only the script's Id and Name. Lua and Settings
        /// are left behind.
        /// </summary>
        public static TemperatureControlScriptReference ToReference(this TemperatureControlScript temperatureControlScript)
        {
            return new TemperatureControlScriptReference
            {
                TemperatureControlScriptId = temperatureControlScript.Id, 
                TemperatureControlScriptName = temperatureControlScript.Name
            };
        }
    }
}
