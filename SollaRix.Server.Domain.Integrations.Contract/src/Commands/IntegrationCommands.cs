using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Import;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Integration;

namespace SollaRix.Server.Domain.Integrations.Contract.Commands;

// The commands of the integration API (integration-v1-alpha). Each names its entities by Ref;
// the integration services resolve the refs and hand on to the domain commands.

[EntityInformation(Name = IntegrationConstants.ExperimentName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class CreateOrUpdateExperimentIntegrationCommand : BaseCommand, IRefNameCommand
{
    public required Ref Ref { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ExperimentName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DuplicateExperimentIntegrationCommand : BaseCommand
{
    public required Ref Ref { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ExperimentName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DeleteExperimentIntegrationCommand : BaseCommand
{
    public Ref[] Refs { get; set; } = [];
}

[EntityInformation(Name = IntegrationConstants.GroupName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class CreateOrUpdateGroupIntegrationCommand : BaseCommand, IRefNameCommand
{
    public required Ref ExperimentRef { get; set; }
    public required Ref Ref { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

[EntityInformation(Name = IntegrationConstants.GroupName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DeleteExperimentCellGroupIntegrationCommand : BaseCommand
{
    public required Ref ExperimentRef { get; set; }
    public required Ref GroupRef { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ExperimentName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class AddExperimentCellIntegrationCommand : BaseCommand
{
    public required Ref ExperimentRef { get; set; }
    public required Ref GroupRef { get; set; }
    public required Ref TestCellRef { get; set; }
    public bool DisassembleIncomingCell { get; set; }
    public bool ReleaseFromOtherExperiment { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DeleteExperimentScriptIntegrationCommand : BaseCommand
{
    public required Ref ExperimentRef { get; set; }
    public required Ref GroupRef { get; set; }
    public Ref[] ScriptRefs { get; set; } = [];
}

/// <summary>
/// Position is zero-based within the group's scripts.
/// </summary>
[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class MoveExperimentScriptToPositionIntegrationCommand : BaseCommand
{
    public required Ref ExperimentRef { get; set; }
    public required Ref GroupRef { get; set; }
    public required Ref ScriptRef { get; set; }
    public int Position { get; set; }
}

/// <summary>
/// Null Start removes the start temperature of the scripts.
/// </summary>
[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class SetExperimentScriptStartTemperatureIntegrationCommand : BaseCommand
{
    public required Ref ExperimentRef { get; set; }
    public required Ref GroupRef { get; set; }
    public Ref[] ScriptRefs { get; set; } = [];
    public IntegrationScriptStartTemperature? Start { get; set; }
}

public record IntegrationScriptStartTemperature
{
    public required double Temperature { get; init; }
    public required double WaitMinutes { get; init; }
}

[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class StartSingleExecutableIntegrationCommand : BaseCommand
{
    public required Ref ExperimentRef { get; set; }
    public required Ref GroupRef { get; set; }
    public required Ref ScriptRef { get; set; }
    public required Ref TestCellRef { get; set; }
}

/// <summary>
/// Ref holds experiment, group, script and test cell name, in this order.
/// </summary>
[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class StopSingleExecutableIntegrationCommand : BaseCommand
{
    public required ComplexNameRef Ref { get; set; }
}

[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class RestartSingleExecutableIntegrationCommand : BaseCommand
{
    public required ComplexNameRef Ref { get; set; }
}

[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DeleteScriptExecutionIntegrationCommand : BaseCommand
{
    public required Ref Ref { get; set; }
}

[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class ImportScriptExecutionIntegrationCommand : BaseCommand
{
    public required IntegrationScriptExecutionDto Execution { get; set; }
}

/// <summary>
/// Content is the file as text, read with FileSettings.
/// </summary>
[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class ImportScriptExecutionOutputFileIntegrationCommand : BaseCommand
{
    public required Ref Ref { get; set; }
    public required string FileName { get; set; }
    public required string Content { get; set; }
    public required IImportFileSettings FileSettings { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DeleteScriptIntegrationCommand : BaseCommand
{
    public required Ref Ref { get; set; }
    public required IIntegrationScriptTarget ScriptTarget { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DuplicateScriptIntegrationCommand : BaseCommand
{
    public required Ref SourceRef { get; set; }
    public required IIntegrationScriptTarget SourceLocation { get; set; }
    public required IIntegrationScriptTarget TargetLocation { get; set; }
    public IntegrationScriptType TargetScriptType { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class ImportScriptIntegrationCommand : BaseCommand
{
    public required IIntegrationScriptTarget ScriptTarget { get; set; }
    public required IntegrationScriptFile File { get; set; }
}

/// <summary>
/// A script file: a Lua script, or a composer file (.elc2) holding the composer script.
/// </summary>
public record IntegrationScriptFile
{
    public required string Name { get; init; }
    public IntegrationScriptType ScriptType { get; init; }
    public required string ContentBase64 { get; init; }
}

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class ConnectTesterIntegrationCommand : BaseCommand
{
    public required string Name { get; set; }
    public string[] NetworkAddresses { get; set; } = [];
}

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DisconnectTesterIntegrationCommand : BaseCommand
{
    public required Ref ControllerRef { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class ResetControllerChannelIntegrationCommand : BaseCommand
{
    public required Ref ControllerRef { get; set; }
    public Ref[] ChannelRefs { get; set; } = [];
}

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class ConfirmControllerChannelErrorsIntegrationCommand : BaseCommand
{
    public required Ref ControllerRef { get; set; }
    public Ref[] ChannelRefs { get; set; } = [];
}

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class AssignTestCellToChannelIntegrationCommand : BaseCommand
{
    public required Ref ControllerRef { get; set; }
    public required Ref ChannelRef { get; set; }
    public required Ref TestCellRef { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class AssignTemperatureControllerToChannelIntegrationCommand : BaseCommand
{
    public required Ref ControllerRef { get; set; }
    public required Ref ChannelRef { get; set; }
    public required Ref TemperatureControllerRef { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class UnassignTemperatureControllerFromChannelIntegrationCommand : BaseCommand
{
    public required Ref ControllerRef { get; set; }
    public required Ref ChannelRef { get; set; }
}

[EntityInformation(Name = IntegrationConstants.TemperatureControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class CreateOrUpdateTemperatureControllerIntegrationCommand : BaseCommand, IRefNameCommand
{
    public required Ref Ref { get; set; }
    public string? Name { get; set; }
    public required Ref ScriptRef { get; set; }
    public string? ConnectionString { get; set; }
}

[EntityInformation(Name = IntegrationConstants.TemperatureControllerScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class CreateOrUpdateTemperatureControllerScriptIntegrationCommand : BaseCommand, IRefNameCommand
{
    public required Ref Ref { get; set; }
    public string? Name { get; set; }
    public required string Lua { get; set; }
}

[EntityInformation(Name = IntegrationConstants.TestCellName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DeleteTestCellIntegrationCommand : BaseCommand
{
    public Ref[] Refs { get; set; } = [];
}

/// <summary>
/// FolderPaths are relative to the export folder.
/// </summary>
[EntityInformation(Name = IntegrationConstants.ExportName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class DeleteExportFoldersIntegrationCommand : BaseCommand
{
    public string[] FolderPaths { get; set; } = [];
}

[EntityInformation(Name = IntegrationConstants.TestCellName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public class CreateOrUpdateTestCellIntegrationCommand : BaseCommand
{
    public required Ref Ref { get; set; }
    public string CellTag { get; set; } = string.Empty;
    public TestCellMainType MainType { get; set; }
}
