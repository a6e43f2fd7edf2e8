using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;

/// <summary>
/// Creates a temperature controller when the id is null or unknown, else updates it.
/// </summary>
[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public class CreateOrUpdateTemperatureControllerCommand : BaseCommand
{
    public Guid? TemperatureControllerId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public ITemperatureControllerConnectionDto Connection { get; set; } = null!;

    public TemperatureControlScriptReferenceDto? TemperatureControlScript { get; set; }
}

[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public class DeleteTemperatureControllerCommand : BaseCommand
{
    public Guid[] TemperatureControllerIds { get; set; } = [];
}

/// <summary>
/// Sets the temperature a running controller moves to, at most MaximumSlope K/min when given.
/// </summary>
[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public class TemperatureControllerSetTemperatureSetPointCommand : BaseCommand
{
    public Guid TemperatureControllerId { get; set; }

    public double SetPointTemperature { get; set; }

    public double? MaximumSlope { get; set; }

    public double WaitInMinutes { get; set; }
}

[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public record ListTemperatureControllers : IListQuery<RuntimeTemperatureControllerDto>
{
    public string? SearchString { get; set; }

    public int CurrentPage { get; set; }

    public int PageSize { get; set; } = 20;

    /// <summary>
    /// Only controllers reached over the network.
    /// </summary>
    public bool OnlyExternal { get; set; }

    /// <summary>
    /// Leaves out the built-in controllers that are assigned to channels automatically.
    /// </summary>
    public bool OnlyWithManualChannelAssignment { get; set; }

    public IQuery CreateSingleQuery(Guid id) => new GetTemperatureController { TemperatureControllerId = id };

    public Guid GetIdForModel(RuntimeTemperatureControllerDto model) => model.Id;
}

[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public record GetTemperatureController : ISubscribableSingleQuery<RuntimeTemperatureControllerDto>
{
    public Guid TemperatureControllerId { get; init; }

    public bool IsInterestedIn(IQueryContext context) => true;
}
