/*
 * Defines the transfer shapes of temperature controllers: the stored controller with its
 * connection and script reference, and the runtime view with its last reading, set point and
 * queued requests. The connection and the script reference are polymorphic. Each is serialised
 * with a "_t" discriminator ("network" or "builtIn" for the connection, "script" or "builtIn" for
 * the script), so System.Text.Json restores the concrete record when reading.
 */
using System.Text.Json.Serialization;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Mapping;
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;

/// <summary>
/// A running temperature controller: its settings, last reading, set point and the set points that
/// script executions queued for it.
/// </summary>
public record RuntimeTemperatureControllerDto : IServerDto
{
    public Guid Id { get; init; }

    public required TemperatureControllerDto TemperatureController { get; init; }

    public TemperatureControllerTemperatureResultDto? LastTemperature { get; init; }

    public TemperatureControllerSetPointDto? SetPoint { get; init; }

    public bool IsConnected { get; init; }

    public ReasonDto? ErrorReason { get; init; }

    /// <summary>
    /// Defaults to an empty array rather than null.
    /// </summary>
    public QueuedTemperatureRequestDto[] QueuedTemperatureRequests { get; init; } = [];
}

public record TemperatureControllerDto : IServerDto
{
    public Guid Id { get; init; }

    public required string Name { get; init; }

    public required string Description { get; init; }

    /// <summary>
    /// Serialised through the interface, so the JSON carries a "_t" entry naming the concrete
    /// connection record.
    /// </summary>
    public required ITemperatureControllerConnectionDto Connection { get; init; }

    public required ITemperatureControlScriptReferenceDto Script { get; init; }
}

public record QueuedTemperatureRequestDto
{
    public Guid ExperimentId { get; init; }

    public string ExperimentName { get; init; } = string.Empty;

    public Guid TestCellId { get; init; }

    public string TestCellTag { get; init; } = string.Empty;

    /// <summary>
    /// One request is queued per script execution; the UI matches queued requests by it when a
    /// controller's update arrives.
    /// </summary>
    [Key]
    public Guid ScriptExecutionId { get; init; }

    public DateTimeOffset RequestedAt { get; init; }

    public double SetPointTemperature { get; init; }

    public double? MaximumSlope { get; init; }
}

public record TemperatureControllerSetPointDto
{
    public DateTimeOffset Time { get; init; }

    public double Temperature { get; init; }

    public double? MaximumSlope { get; init; }
}

public record TemperatureControllerTemperatureResultDto
{
    public DateTimeOffset Time { get; init; }

    public double CurrentTemperature { get; init; }
}

/// <summary>
/// Which driver operates a temperature controller: a stored Lua script or one built in.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(TemperatureControlScriptReferenceDto), "script")]
[JsonDerivedType(typeof(BuiltInTemperatureControlScriptReferenceDto), "builtIn")]
public interface ITemperatureControlScriptReferenceDto;

public record TemperatureControlScriptReferenceDto : ITemperatureControlScriptReferenceDto
{
    public required Guid TemperatureControlScriptId { get; set; }

    public required string TemperatureControlScriptName { get; set; }
}

public record BuiltInTemperatureControlScriptReferenceDto : ITemperatureControlScriptReferenceDto
{
    public required TemperatureControllerTypeDto TemperatureControllerType { get; set; }
}

/// <summary>
/// How the server reaches a temperature controller: over the network or through a tester.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(NetworkTemperatureControllerConnectionDto), "network")]
[JsonDerivedType(typeof(BuiltInTemperatureControllerConnectionDto), "builtIn")]
public interface ITemperatureControllerConnectionDto;

public record NetworkTemperatureControllerConnectionDto : ITemperatureControllerConnectionDto
{
    public required string ConnectionString { get; set; }
}

public record BuiltInTemperatureControllerConnectionDto : ITemperatureControllerConnectionDto
{
    public required Guid ControllerId { get; set; }

    public required string ControllerName { get; set; }

    public required Guid ControllerTemperatureControllerId { get; set; }

    public required string ControllerTemperatureName { get; set; }

    public required TemperatureControllerAssignmentModeDto AssignmentMode { get; set; }

    public required TemperatureControllerTypeDto TemperatureControllerType { get; set; }
}

public enum TemperatureControllerTypeDto
{
    /// <summary>
    /// The members carry explicit numbers, so a stored or transmitted value keeps its meaning if
    /// the members are reordered.
    /// </summary>
    I16Chamber = 0,
    TempController1 = 1,
    Simulated = 2,
}

public enum TemperatureControllerAssignmentModeDto
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 is neither Automatic nor Manual.
    /// </summary>
    Automatic = 1,
    Manual = 2,
}
