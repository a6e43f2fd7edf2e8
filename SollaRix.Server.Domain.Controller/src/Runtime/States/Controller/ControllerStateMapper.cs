/*
 * Applies controller event payloads to an in-memory ControllerState and sends notifications about
 * what changed. MapAsync picks a branch by the runtime type of the event data. A full snapshot is
 * merged through SimpleMapper with a fixed rule set, and the changes it reports become added or
 * removed cells and temperature-controller assignments in a ControllerMappingResult. The four
 * partial messages each update one part of the state and send a patch. The state is changed in
 * place before any notification is awaited, and notifications are awaited one after another.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Controller.Configuration;
using SollaRix.Server.Domain.Controllers.Contract.Dtos.Patches;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Logging;
using SollaRix.Server.Utils.Common.Mapping;
using NorraVio.Device.Messages.Controllers;
using Flurl.Http;
using ChannelUtilizationDto = SollaRix.Server.Domain.Controllers.Contract.Dtos.ChannelUtilizationDto;
using SollaRix.Server.Domain.Controllers.Contract;

namespace SollaRix.Server.Domain.Controller.Runtime.States.Controller
{
    public class ControllerStateMapper
    {
        /// <summary>
        /// Accepts exactly the five payload types that MapAsync has branches for, so a caller can
        /// filter with this first; any other type reaches the throwing branch in MapAsync.
        /// </summary>
        public bool CanHandle(ControllerEventArgs controllerEventArgs)
        {
            // A null Data fails every type test here, so it yields false.
            return controllerEventArgs.Data is CompleteControllerDto ||
                controllerEventArgs.Data is MultiMeterChangedDto ||
                controllerEventArgs.Data is TemperatureControllerChangedDto ||
                controllerEventArgs.Data is UtilisationChangedDto ||
                controllerEventArgs.Data is ControllerChannelUtilizationChangedDto;


        }

        /// <summary>
        /// Each rule names a property path inside ControllerState. They are static instances so
        /// that MapCompleteControllerDto can match a reported change against them with == on
        /// rule.Rule.
        /// </summary>
        private static readonly MappingRule TemperatureControllersRule = new MappingRule(nameof(ControllerState.TemperatureControllers));
        private static readonly MappingRule ChannelRule = new(nameof(ControllerState.Channels));
        /// <summary>
        /// Path Channels, then TemperatureController: reports a controller being set, cleared or
        /// replaced on a channel that stays in the list.
        /// </summary>
        private static readonly MappingRule ChannelTemperatureControllerRule = new(nameof(ControllerState.Channels), nameof(ChannelDto.TemperatureController));
        private static readonly MappingRule CellRule = new(nameof(ControllerState.Channels), nameof(ChannelDto.Cell));
        /// <summary>
        /// Path Channels, then Cell, then CellTag: the deepest tracked level of a channel.
        /// </summary>
        private static readonly MappingRule CellTagRule = new(nameof(ControllerState.Channels), nameof(ChannelDto.Cell), nameof(CellDto.CellTag));

        /// <summary>
        /// Used only for the full snapshot; the partial messages map with an empty rule list and
        /// track no changes.
        /// </summary>
        private List<MappingRule> _rules = new List<MappingRule>()
        {
            ChannelRule,
            CellRule,
            CellTagRule,
            TemperatureControllersRule,
            ChannelTemperatureControllerRule
        };

        /// <summary>
        /// Only the snapshot branch fills the returned result; for the other payload types it comes
        /// back empty, and the state passed in is modified directly.
        /// </summary>
        public async Task<ControllerMappingResult> MapAsync(
            ControllerEventArgs controllerEventArgs,
            ControllerState state,
            Guid controllerId,
            INotificationService notificationService)
        {
            var result = new ControllerMappingResult();

            if (controllerEventArgs.Data is CompleteControllerDto complete)
            {
                // The merge runs before the notifications, so the loop below walks the channel
                // list as it is after the snapshot; channels dropped by the snapshot get no
                // multimeter update.
                MapCompleteControllerDto(state, complete, result);

                await notificationService.NotifyOnUpdateAsync(
                    ControllerConstants.ControllerEntityType,
                    controllerId,
                    nameof(CompleteControllerDto)).ConfigureAwait(false);

                // With no channels, only the controller-level update is sent.
                if (state.Channels != null)
                {
                    foreach (var c in state.Channels)
                    {
                        await notificationService.NotifyOnUpdateAsync(
                        ControllerConstants.MultimeterEntityType,
                        c.Id,
                        nameof(CompleteControllerDto)).ConfigureAwait(false);
                    }
                }
            }
            else if (controllerEventArgs.Data is MultiMeterChangedDto multiMeterChanged)
            {
                // Null means the channel id is not in the state; the reading is then dropped and
                // nothing is sent.
                var channel = MapMultiMeter(
                    state,
                    multiMeterChanged);
                if (channel != null)
                {

                    // The patch carries the channel's whole multimeter object after the merge, not
                    // just the fields in this message, followed by a plain update keyed by the
                    // channel id.
                    await notificationService.NotifyOnPatchUpdateAsync(
                    ControllerConstants.ControllerEntityType,
                    controllerId,
                    new MultimeterPatchDto()
                    {
                        Values = channel.MultiMeter?.ToDto(),
                        ChannelId = channel.Id,
                        ControllerId =  controllerId
                    },
                    nameof(MultiMeterChangedDto)).ConfigureAwait(false);
                    await notificationService.NotifyOnUpdateAsync(
                        ControllerConstants.MultimeterEntityType,
                        channel.Id,
                        nameof(MultiMeterChangedDto)).ConfigureAwait(false);
                }
            }
            else if (controllerEventArgs.Data is UtilisationChangedDto util)
            {
                // MapUtil does nothing when EmbeddedComputer is null, but the patch is still sent,
                // and its Values is then null through the null-conditional chain.
                MapUtil(state, util);

                await notificationService.NotifyOnPatchUpdateAsync(
                   ControllerConstants.ControllerEntityType,
                   controllerId,
                   new ControllerUtilizationPatchDto()
                   {
                       Values = state.EmbeddedComputer?.Utilization?.ToDto(),
                       ControllerId = controllerId
                   },
                   nameof(UtilisationChangedDto)).ConfigureAwait(false);
            }
            else if (
                controllerEventArgs.Data is TemperatureControllerChangedDto temp)
            {
                // The first controller with a matching id is updated; a null list or an unknown id
                // changes nothing and sends nothing.
                var tempState = state.TemperatureControllers?.FirstOrDefault(
                    c => c.TemperatureControllerId == temp.TemperatureControllerId);

                if (tempState != null)
                {
                    // Only the temperature is copied; the other fields of the stored controller
                    // stay as they are.
                    tempState.Temperature = temp.Temperature;

                    await notificationService.NotifyOnPatchUpdateAsync(
                         ControllerConstants.ControllerEntityType,
                         controllerId,
                         new TemperaturePatchDto()
                         {
                             Temperature = temp.Temperature,
                             TemperatureControllerId = temp.TemperatureControllerId,
                             ControllerId = controllerId

                         },
                         nameof(TemperatureControllerChangedDto)).ConfigureAwait(false);
                }
            }
            else if (
                controllerEventArgs.Data is ControllerChannelUtilizationChangedDto channelUtil)
            {
                // Returns null for an unknown channel, in which case no patch is sent.
                var channel = MapChannelUtilization(
                    state,
                    channelUtil);

                if (channel != null)
                {
                    // The values are read back from the channel after the mapper has written the
                    // message onto it, so the patch shows the stored Rx and Tx figures.
                    await notificationService.NotifyOnPatchUpdateAsync(
                        ControllerConstants.ControllerEntityType,
                        controllerId,
                        new ControllerChannelUtilizationPatchDto()
                        {
                            ControllerId = controllerId,
                            ChannelId = channel.Id,
                            Values = new ChannelUtilizationDto()
                            {
                                RxAvg = channel.RxAvg,
                                RxSum = channel.RxSum,
                                TxAvg = channel.TxAvg,
                                TxSum = channel.TxSum
                            }
                        },
                        nameof(ControllerChannelUtilizationChangedDto)).ConfigureAwait(false);
                }
            }
            else
            {
                // Unreachable for the types that CanHandle accepts.
                throw new NotSupportedException($"Can not map type {controllerEventArgs.Data.GetType().FullName}");
            }

            return result;
        }

        private static ChannelDto? MapMultiMeter(ControllerState state, MultiMeterChangedDto multiMeterChanged)
        {
            // As in the snapshot branch, a null channel list is treated like an unknown channel
            // and the reading is dropped.
            var channel = state.Channels?.FirstOrDefault(i => i.Id == multiMeterChanged.ChannelId);
            // An id absent from the state is not added; channels only come from the full snapshot.
            if (channel == null)
            {
                return null;
            }

            // The multimeter is created on the first reading so the mapper has a target.
            if (channel.MultiMeter == null)
            {
                channel.MultiMeter = new();
            }

            // The empty rule list means no changes are tracked, and the returned change list is
            // discarded.
            _ = SimpleMapper.Map(multiMeterChanged, channel.MultiMeter, new List<MappingRule>());

            return channel;
        }

        private static void MapUtil(ControllerState state, UtilisationChangedDto util)
        {

            // Unlike the multimeter, a missing embedded computer is not created here; the reading
            // is dropped.
            if (state.EmbeddedComputer == null)
            {
                return;
            }

            // Utilization is created on first use, the same way as the multimeter.
            if (state.EmbeddedComputer.Utilization == null)
            {
                state.EmbeddedComputer.Utilization = new();
            }


            _ = SimpleMapper.Map(util, state.EmbeddedComputer.Utilization, new List<MappingRule>());
        }

        /// <summary>
        /// Writes the message onto the ChannelDto itself rather than onto a child object, so the
        /// channel's own Rx and Tx properties take the new values.
        /// </summary>
        private static ChannelDto? MapChannelUtilization(ControllerState state, ControllerChannelUtilizationChangedDto dto)
        {
            var channel = state.Channels?.FirstOrDefault(i => i.Id == dto.ChannelId);
            if (channel == null)
            {
                return null;
            }

            _ = SimpleMapper.Map(dto, channel, new List<MappingRule>());

            return channel;
        }

        /// <summary>
        /// Turns the change records reported by SimpleMapper into entries of mappingResult. In each
        /// record an old value alone is a removal, a new value alone is an addition, and both
        /// together are a replacement, which is reported as one removal plus one addition.
        /// </summary>
        private void MapCompleteControllerDto(ControllerState state, CompleteControllerDto complete, ControllerMappingResult mappingResult)
        {
            // The return value is the list of changes the mapper recorded for the paths in _rules.
            var rules = SimpleMapper.Map(complete, state, _rules);

            if (rules.Any())
            {
                foreach (var rule in rules)
                {
                    // For example, a channel whose cell is swapped produces one record here,
                    // putting the old cell in Removed and the new one in Added.
                    if (rule.Rule == CellRule)
                    {
                        if (rule.OldValue is CellDto oldCell)
                        {
                            mappingResult.Removed.Add(oldCell);
                        }

                        if (rule.NewValue is CellDto cell)
                        {
                            mappingResult.Added.Add(cell);
                        }
                    }
                    else if (rule.Rule == ChannelRule)
                    {
                        // A channel that appears or disappears as a whole carries its cell and
                        // temperature controller with it, so both are reported from the channel
                        // object here.
                        if (rule.OldValue is ChannelDto oldChannel && oldChannel.Cell != null)
                        {
                            mappingResult.Removed.Add(oldChannel.Cell);
                        }

                        if (rule.NewValue is ChannelDto channel && channel.Cell != null)
                        {
                            mappingResult.Added.Add(channel.Cell);
                        }

                        // Unassignments and assignments use the channel's own id, which for a
                        // replaced channel is read separately from the old and the new object.
                        if (rule.OldValue is ChannelDto oldChannelTemp && oldChannelTemp.TemperatureController != null)
                        {
                            mappingResult.UnassignedTemperatureController.Add(new AssignedTemperatureController()
                            {
                                ChannelId = oldChannelTemp.Id,
                                TemperatureControllerId = oldChannelTemp.TemperatureController.TemperatureControllerId
                            });
                        }

                        if (rule.NewValue is ChannelDto channelTemp && channelTemp.TemperatureController != null)
                        {
                            mappingResult.AssignedTemperatureController.Add(new AssignedTemperatureController()
                            {
                                ChannelId = channelTemp.Id,
                                TemperatureControllerId = channelTemp.TemperatureController.TemperatureControllerId
                            });
                        }
                    }
                    else if (rule.Rule == TemperatureControllersRule)
                    {
                        // Only the id, name, assignment mode and type are copied into the result,
                        // not the temperature reading.
                        if (rule.OldValue is TemperatureControllerDto oldTemperature)
                        {
                            mappingResult.RemovedTemperatureController.Add(
                                new MappedTemperatureController()
                                {
                                    TemperatureControllerId = oldTemperature.TemperatureControllerId,
                                    TemperatureControllerName = oldTemperature.TemperatureControllerName,
                                    AssignmentMode = oldTemperature.AssignmentMode,
                                    Type = oldTemperature.Type
                                });
                        }

                        if (rule.NewValue is TemperatureControllerDto newTemperature)
                        {
                            mappingResult.AddedTemperatureController.Add(
                                new MappedTemperatureController()
                                {
                                    TemperatureControllerId = newTemperature.TemperatureControllerId,
                                    TemperatureControllerName = newTemperature.TemperatureControllerName,
                                    AssignmentMode = newTemperature.AssignmentMode,
                                    Type = newTemperature.Type
                                });
                        }
                    }
                    else if (rule.Rule == ChannelTemperatureControllerRule)
                    {
                        // The channel id is taken from the record's ancestor chain because the old
                        // and new values are controller objects without it. First throws
                        // InvalidOperationException if the chain holds no ChannelDto.
                        var ancestor = rule.Ancestors.OfType<ChannelDto>().First();

                        if (rule.OldValue is TemperatureControllerInChannelStateDto oldChannel)
                        {
                            mappingResult.UnassignedTemperatureController.Add(new AssignedTemperatureController()
                            {
                                ChannelId = ancestor.Id,
                                TemperatureControllerId = oldChannel.TemperatureControllerId
                            });
                        }

                        if (rule.NewValue is TemperatureControllerInChannelStateDto channel)
                        {
                            mappingResult.AssignedTemperatureController.Add(new AssignedTemperatureController()
                            {
                                ChannelId = ancestor.Id,
                                TemperatureControllerId = channel.TemperatureControllerId
                            });
                        }
                    }
                    else
                    {
                        // Any other rule reported by the mapper stops the whole mapping, with the
                        // rule's property path joined by commas in the message.
                        throw new NotSupportedException($"Rule for the properties is not supported: {rule.Rule.PropertyNames.JoinByComma()}");
                    }
                }
            }
        }
    }
}
