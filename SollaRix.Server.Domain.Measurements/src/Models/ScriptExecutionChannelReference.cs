using SollaRix.Server.Domain.Common.Contract.Controllers;

namespace SollaRix.Server.Domain.Measurements.Models;

/// <summary>
/// Сводная информация о канале для сценариев
/// </summary>
public record ScriptExecutionChannelReference(
    TesterType ControllerType,
    Guid ControllerId,
    string ControllerName,
    Guid ChannelId,
    string ChannelName,
    string ChannelBoardId,
    string ChannelBoardSerialNumber);
