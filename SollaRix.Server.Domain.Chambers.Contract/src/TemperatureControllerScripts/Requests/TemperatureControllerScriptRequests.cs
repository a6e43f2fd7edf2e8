/*
 * Defines the requests for temperature controller scripts. Commands create or update, delete and
 * duplicate stored Lua scripts. Queries page through scripts, fetch one, or find the script of a
 * controller. Two debug requests run given Lua against a network connection. Every request carries
 * the TemperatureController entity name.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;

/// <summary>
/// Creates a script when TemperatureControlScriptId is null or unknown, else updates it.
/// </summary>
[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public class CreateOrUpdateTemperatureControlScriptCommand : BaseCommand
{
    public Guid? TemperatureControlScriptId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public string Lua { get; set; } = string.Empty;

    /// <summary>
    /// Without given settings the temperature range is 0 to 0.
    /// </summary>
    public TemperatureControllerScriptSettingsDto Settings { get; set; } = new() { MinTemperature = 0, MaxTemperature = 0 };
}

[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public class DeleteChamberControlScriptCommand : BaseCommand
{
    /// <summary>
    /// Defaults to an empty array rather than null.
    /// </summary>
    public Guid[] ChamberControlScriptIds { get; set; } = [];
}

/// <summary>
/// The copy gets DuplicateTemperatureControllerScriptId when given, else a new id.
/// </summary>
[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public class DuplicateTemperatureControllerScriptCommand : BaseCommand
{
    public Guid TemperatureControllerScriptId { get; set; }

    public Guid? DuplicateTemperatureControllerScriptId { get; set; }
}

[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public record ListTemperatureControllerScripts : IListQuery<TemperatureControlScriptDto>
{
    public string? SearchString { get; set; }

    public int CurrentPage { get; set; }

    /// <summary>
    /// Page size defaults to 20, and CurrentPage defaults to 0.
    /// </summary>
    public int PageSize { get; set; } = 20;

    /// <summary>
    /// Builds the single-item query for one listed script, keyed by the id that GetIdForModel reads
    /// from its DTO.
    /// </summary>
    public IQuery CreateSingleQuery(Guid id) => new GetTemperatureControlScript { TemperatureControlScriptId = id };

    public Guid GetIdForModel(TemperatureControlScriptDto model) => model.Id;
}

[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public record GetTemperatureControlScript : ISubscribableSingleQuery<TemperatureControlScriptDto>
{
    public Guid TemperatureControlScriptId { get; init; }

    /// <summary>
    /// Answers true for every context, unlike the debug requests, which answer false.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;
}

/// <summary>
/// The script the given temperature controller runs.
/// </summary>
[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public record GetTemperatureControllerScriptForTemperatureController : ISubscribableSingleQuery<TemperatureControlScriptDto>
{
    public Guid TemperatureControllerId { get; init; }

    public bool IsInterestedIn(IQueryContext context) => true;
}

/// <summary>
/// Reads the temperature once through a throwaway controller running the given Lua.
/// </summary>
[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public record TemperatureControllerDebugGetTemperatureQuery : ISubscribableSingleQuery<TemperatureControllerTestTemperatureGetResultDto>
{
    /// <summary>
    /// Connection and Lua are required, so an object initializer without them does not compile.
    /// </summary>
    public required NetworkTemperatureControllerConnectionDto Connection { get; init; }

    public required string Lua { get; init; }

    /// <summary>
    /// Answers false for every context, the opposite of the stored-script queries.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => false;
}

/// <summary>
/// Sets a temperature once through a throwaway controller running the given Lua.
/// </summary>
[EntityInformation(Name = TemperatureControllerEntities.TemperatureController)]
public record TemperatureControllerDebugSetTemperatureCommand : ISubscribableSingleQuery<TemperatureControllerTestTemperatureSetResultDto>
{
    public required NetworkTemperatureControllerConnectionDto Connection { get; init; }

    public required string Lua { get; init; }

    public double Temperature { get; init; }

    public double? MaximumSlope { get; init; }

    public bool IsInterestedIn(IQueryContext context) => false;
}
