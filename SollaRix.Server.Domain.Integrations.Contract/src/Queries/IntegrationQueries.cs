using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Export;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Integration;
using CQRS_Page = SollaRix.Server.Utils.Common.CQRS.Page;

namespace SollaRix.Server.Domain.Integrations.Contract.Queries;

// The queries of the integration API (integration-v1-alpha).

[EntityInformation(Name = IntegrationConstants.ExperimentName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record ListExperimentsIntegrationQuery : IListQuery<IntegrationExperimentDto>, ISearchableQuery
{
    public string? SearchTerm { get; set; }
    public CQRS_Page? Page { get; set; }

    public IQuery CreateSingleQuery(Guid id) => new GetExperimentIntegrationQuery { Ref = IdRef.From(id) };

    public Guid GetIdForModel(IntegrationExperimentDto model) => model.Id;
}

[EntityInformation(Name = IntegrationConstants.ExperimentName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetExperimentIntegrationQuery : ISingleQuery<IntegrationExperimentDto>
{
    public required Ref Ref { get; set; }
}

/// <summary>
/// Every combination of group, script and test cell of the experiment that can be run on its own.
/// </summary>
[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetExecutablesIntegrationQuery : IQuery<ListResult<IntegrationExecutableDto>>
{
    public required Ref ExperimentRef { get; set; }
}

[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetScriptExecutionIntegrationQuery : ISingleQuery<IntegrationScriptExecutionDto>
{
    public required Ref Ref { get; set; }
}

[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetScriptExecutionOutputLinesIntegrationQuery : ISingleQuery<IntegrationScriptExecutionOutputLinesDto>
{
    public required Ref Ref { get; set; }
    public required string FileName { get; set; }
    /// <summary>
    /// Null or empty returns every field.
    /// </summary>
    public string[]? Fields { get; set; }
    public IntegrationOutputLinesPage Page { get; set; } = new();
}

/// <summary>
/// Line numbers start at 1.
/// </summary>
public record IntegrationOutputLinesPage
{
    public long FromLineNumber { get; init; } = 1;
    public int LimitLines { get; init; } = 1000;
}

[EntityInformation(Name = IntegrationConstants.MeasurementName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record ExportScriptExecutionOutputLinesIntegrationQuery : IFileQuery
{
    public required Ref Ref { get; set; }
    public required string FileName { get; set; }
    public string[]? Fields { get; set; }
    public IExportFileSettings FileSettings { get; set; } = new CsvExportFileSettings();
}

[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record ListScriptDetailsIntegrationQuery : IListQuery<IntegrationScriptDetailsDto>, ISearchableQuery
{
    public string? SearchTerm { get; set; }
    public CQRS_Page? Page { get; set; }

    public IQuery CreateSingleQuery(Guid id) => new GetScriptDetailsIntegrationQuery { Ref = IdRef.From(id) };

    public Guid GetIdForModel(IntegrationScriptDetailsDto model) => model.Id;
}

[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetScriptDetailsIntegrationQuery : ISingleQuery<IntegrationScriptDetailsDto>
{
    public required Ref Ref { get; set; }
}

[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record ExportScriptIntegrationQuery : ISingleQuery<ExportScriptIntegrationQueryResultDto>
{
    public required Ref Ref { get; set; }
    public required IIntegrationScriptTarget ScriptTarget { get; set; }
}

/// <summary>
/// The base script that every composer script is built on.
/// </summary>
[EntityInformation(Name = IntegrationConstants.ScriptName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record ExportBaseScriptIntegrationQuery : ISingleQuery<ExportBaseScriptIntegrationQueryResultDto>;

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record ListControllersIntegrationQuery : IListQuery<IntegrationControllerDto>, ISearchableQuery
{
    public string? SearchTerm { get; set; }
    public CQRS_Page? Page { get; set; }

    public IQuery CreateSingleQuery(Guid id) => new GetControllerIntegrationQuery { Ref = IdRef.From(id) };

    public Guid GetIdForModel(IntegrationControllerDto model) => model.Id;
}

[EntityInformation(Name = IntegrationConstants.ControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetControllerIntegrationQuery : ISingleQuery<IntegrationControllerDto>
{
    public required Ref Ref { get; set; }
}

[EntityInformation(Name = IntegrationConstants.TemperatureControllerName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record ListTemperatureControllersIntegrationQuery : IQuery<ListResult<IntegrationAvailableTemperatureControllerDto>>, ISearchableQuery
{
    public string? SearchTerm { get; set; }
    public CQRS_Page? Page { get; set; }
}

[EntityInformation(Name = IntegrationConstants.BackgroundJobName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record ListBackgroundJobsIntegrationQuery : IQuery<ListResult<IntegrationBackgroundJobDto>>;

[EntityInformation(Name = IntegrationConstants.BackgroundJobName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetBackgroundJobIntegrationQuery : ISingleQuery<IntegrationBackgroundJobDto>
{
    public Guid BackgroundJobId { get; set; }
}

/// <summary>
/// The table of contents of the integration documentation, as markdown with links under BaseUrl.
/// </summary>
[EntityInformation(Name = "Documentation")]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetDocumentationTocIntegrationQuery : ISingleQuery<string>
{
    public string? BaseUrl { get; set; }
}

/// <summary>
/// The documentation of the integration API (every command and query with its examples) as
/// markdown.
/// </summary>
[EntityInformation(Name = "Documentation")]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetIntegrationApiDocumentationIntegrationQuery : ISingleQuery<string>
{
    public string? BaseUrl { get; set; }
}

[EntityInformation(Name = IntegrationConstants.TestCellName)]
[ApiVersion(ApiConstants.IntegrationV1)]
public record GetTestCellIntegrationQuery : ISingleQuery<IntegrationTestCellDto>
{
    public required Ref Ref { get; set; }
}
