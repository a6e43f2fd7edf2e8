using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract;

/// <summary>
/// Data object representing a channel without connection to a cell next to associated controller
/// </summary>
/// <param name="Id">Id of the channel</param>
/// <param name="Name">Name of the channel</param>
/// <param name="ControllerType">HW version of the associated controller</param>
/// <param name="ControllerId">ID of the associated controller</param>
/// <param name="ControllerName">GUI name of the associated controller</param>
public record UnassignedChannelWithCellResultDto(
    Guid Id,
    string Name,
    TesterTypeDto ControllerType,
    Guid ControllerId,
    string ControllerName) : IServerDto;
