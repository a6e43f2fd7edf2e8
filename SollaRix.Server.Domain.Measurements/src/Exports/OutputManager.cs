/*
 * Writes each script execution's export files from messages handled by an actor. Output lines are
 * appended through an OutputExporter that is opened lazily on a file's first record line. It stays
 * open in _exporters until a FinishOutputFile, a DeleteOutput or disposal removes it. The info,
 * script and screenshot messages write whole files at once, and FlushIfNeededCommand lets each
 * open exporter flush. A prefix on a message yields a separate file with its own exporter beside
 * the unprefixed one.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.Actors;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Actors;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.Exports;

/// <summary>
/// Writes the export folder of each script execution (IExportSettings.Path plus the execution's
/// relative export path): its output tables, the info file, the script and screenshots. One
/// exporter stays open per output file until the file is finished.
/// </summary>
public class OutputManager : Actor<object?>
{
    /// <summary>
    /// With a prefix, the file becomes prefix + "Info.json".
    /// </summary>
    public const string InfoFileName = "Info.json";

    private readonly IExportSettings _settings;
    private readonly ILogger<OutputManager> _logger;
    /// <summary>
    /// The key holds the execution id and the file name with its prefix, so a prefixed copy and the
    /// live file never share an exporter.
    /// </summary>
    private readonly Dictionary<OutputIdentification, OutputExporter> _exporters = new();

    /// <summary>
    /// Each message type is routed to an overload of HandleAsync; DoesExperimentFolderExist is
    /// registered as a query that answers a bool.
    /// </summary>
    public OutputManager(IExportSettings settings, ILogger<OutputManager> logger) : base(logger, null)
    {
        _settings = settings;
        _logger = logger;
        Register<WriteToOutputFile>(HandleAsync);
        Register<FinishOutputFile>(HandleAsync);
        Register<DeleteOutput>(HandleAsync);
        Register<CreateInfoFile>(HandleAsync);
        Register<CreateScriptFile>(HandleAsync);
        Register<WriteScreenshot>(HandleAsync);
        Register<FlushIfNeededCommand>(HandleAsync);
        RegisterQuery<DoesExperimentFolderExist, bool>(HandleAsync);
    }

    /// <summary>
    /// Appends a record line to the output table; control lines and lines that are no record are
    /// not exported. Prefix names a separate copy (a re-export) beside the live file.
    /// </summary>
    public record WriteToOutputFile(ScriptExecution ScriptExecution, ScriptExecutionOutput Output, ScriptExecutionOutputLineDto Line, string? Prefix = null);

    /// <summary>
    /// Closes the output file; a null FileName closes every file of the execution.
    /// </summary>
    public record FinishOutputFile(Guid ScriptExecutionId, string? FileName);

    public record DeleteOutput(ScriptExecution ScriptExecution, ScriptExecutionOutput Output);

    public record CreateInfoFile(ScriptExecution ScriptExecution, ScriptExecutionTestCell TestCell, bool Live, string? Prefix);

    public record CreateScriptFile(ScriptExecution ScriptExecution, ScriptExecutionScript Script, bool Live, string? Prefix = null);

    /// <summary>
    /// Base64 is the image as the client sent it, with or without a data URL header.
    /// </summary>
    public record WriteScreenshot(ScriptExecution ScriptExecution, string Name, string Base64);

    public record FlushIfNeededCommand;

    public record DoesExperimentFolderExist(string RelativePath) : IControllerRequestFor<bool>;

    /// <summary>
    /// A stored RelativeExportPath wins; if it is null or whitespace, a path is generated from the
    /// settings. For example, Path "D:\Exports" and a relative path "Exp1\Cell3" give
    /// "D:\Exports\Exp1\Cell3". If the relative part is rooted, Path.Combine returns it alone.
    /// </summary>
    public string GetOutputDirectory(ScriptExecution execution)
    {
        var relative = string.IsNullOrWhiteSpace(execution.RelativeExportPath)
            ? execution.GenerateRelativePathToOutputDirectory(_settings)
            : execution.RelativeExportPath;
        return Path.Combine(_settings.Path, relative);
    }

    private async Task HandleAsync(WriteToOutputFile message)
    {
        if (!message.Line.IsRecord || message.Line.IsControlValue())
        {
            return;
        }

        // For example, prefix "R-" and output "Output.txt" give "R-Output.txt"; a null prefix
        // keeps the plain name.
        var fileName = (message.Prefix ?? string.Empty) + message.Output.Name;
        var key = new OutputIdentification(message.ScriptExecution.Id, fileName);
        if (!_exporters.TryGetValue(key, out var exporter))
        {
            // The directory and exporter are created only for a key's first record line, and the
            // exporter takes the output's field list once, at that point.
            var directory = GetOutputDirectory(message.ScriptExecution);
            Directory.CreateDirectory(directory);
            exporter = new OutputExporter(Path.Combine(directory, fileName), message.Output.Fields);
            _exporters[key] = exporter;
        }

        // Values whose key starts with '_' are left out of the exported line.
        var values = message.Line.Values
            .Where(i => !i.Key.StartsWith('_'))
            .ToDictionary(i => i.Key, i => i.Value);
        await exporter.AppendAsync(values).ConfigureAwait(false);
    }

    private async Task HandleAsync(FinishOutputFile message)
    {
        // The keys are copied to an array first, because removing entries while enumerating the
        // dictionary's Keys would throw. FileName must match the stored name with its prefix, so
        // "Output.txt" does not close "R-Output.txt".
        var keys = _exporters.Keys
            .Where(i => i.ScriptExecutionId == message.ScriptExecutionId
                        && (message.FileName == null || i.FileName == message.FileName))
            .ToArray();
        foreach (var key in keys)
        {
            // Remove runs only after FinishAsync completes; if FinishAsync throws, that exporter
            // stays in the map and the remaining keys are not finished in this call.
            await _exporters[key].FinishAsync().ConfigureAwait(false);
            _exporters.Remove(key);
        }
    }

    private async Task HandleAsync(DeleteOutput message)
    {
        // The open exporter is finished first so that the file is closed before it is deleted.
        // Only the unprefixed name is used, so prefixed copies stay open and on disk.
        await HandleAsync(new FinishOutputFile(message.ScriptExecution.Id, message.Output.Name)).ConfigureAwait(false);
        var path = Path.Combine(GetOutputDirectory(message.ScriptExecution), message.Output.Name);
        // A missing file is no error; nothing is deleted.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    private async Task HandleAsync(CreateInfoFile message)
    {
        var execution = message.ScriptExecution;
        // CreatedOn falls back to the current time when the execution has none.
        var info = new OutputDtos.InfoOutputDto
        {
            ScriptExecutionId = execution.Id,
            CreatedOn = execution.CreatedOn ?? DateTimeOffset.Now,
            Experiment = execution.Experiment.ToOutputDto(),
            TestCell = execution.TestCell.ToOutputDto(message.TestCell),
            Script = execution.Script.ToOutputDto(),
            Channel = execution.Channel.ToOutputDto(),
        };
        // The info file is written whole and replaces any earlier file of that name.
        await WriteFileAsync(execution, (message.Prefix ?? string.Empty) + InfoFileName, info.SerializeWithPrettyOptions()).ConfigureAwait(false);
    }

    private async Task HandleAsync(CreateScriptFile message)
    {
        var script = message.Script;
        // The base name is the prefix plus the sanitized script name. Lua code and composer JSON
        // are written independently, so an execution can get both files, one or none.
        var prefix = (message.Prefix ?? string.Empty) + script.ScriptName.SanitizeFileName();
        if (script.Lua != null)
        {
            await WriteFileAsync(message.ScriptExecution, prefix + ".lua", script.Lua.Code).ConfigureAwait(false);
        }

        if (script.Composer != null)
        {
            await WriteFileAsync(message.ScriptExecution, prefix + ".composer.json", script.Composer.SerializeWithPrettyOptions()).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(WriteScreenshot message)
    {
        var execution = message.ScriptExecution;
        // Screenshots go to their own directory derived from the settings, not to
        // GetOutputDirectory, so RelativeExportPath does not apply to them.
        var directory = Path.Combine(_settings.Path, execution.GenerateRelativePathToScreenshotsDirectory(_settings));
        Directory.CreateDirectory(directory);
        var base64 = message.Base64;
        var comma = base64.IndexOf(',');
        // Only a "data:" header is cut, at its first comma. For example,
        // "data:image/png;base64,AAAA" becomes "AAAA"; text without the header passes unchanged.
        if (base64.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && comma >= 0)
        {
            base64 = base64[(comma + 1)..];
        }

        // ".png" is added only when the combined name has no extension: "plot" becomes "plot.png",
        // while "plot.jpg" stays as it is.
        var fileName = execution.GenerateRelativePathToScreenshotPrefix(_settings) + message.Name.SanitizeFileName();
        if (!Path.HasExtension(fileName))
        {
            fileName += ".png";
        }

        // Convert.FromBase64String throws FormatException on text that is not valid Base64, and
        // then no file is written; an existing file of that name is overwritten.
        await File.WriteAllBytesAsync(Path.Combine(directory, fileName), Convert.FromBase64String(base64)).ConfigureAwait(false);
    }

    /// <summary>
    /// Flushing is left to each exporter's own FlushIfNecessary check; files are neither finished
    /// nor removed here.
    /// </summary>
    private Task HandleAsync(FlushIfNeededCommand message)
    {
        foreach (var exporter in _exporters.Values)
        {
            exporter.FlushIfNecessary();
        }

        return Task.CompletedTask;
    }

    private Task<bool> HandleAsync(DoesExperimentFolderExist message)
    {
        // The path is taken relative to the export root; a missing folder answers false.
        return Task.FromResult(Directory.Exists(Path.Combine(_settings.Path, message.RelativePath)));
    }

    /// <summary>
    /// CreateDirectory does nothing when the folder already exists, so this is repeated on every
    /// write.
    /// </summary>
    private async Task WriteFileAsync(ScriptExecution execution, string fileName, string content)
    {
        var directory = GetOutputDirectory(execution);
        Directory.CreateDirectory(directory);
        await File.WriteAllTextAsync(Path.Combine(directory, fileName), content).ConfigureAwait(false);
    }

    /// <summary>
    /// The failed message is logged with the exception.
    /// </summary>
    protected override void OnException(object message, Exception exception)
    {
        _logger.LogError(exception, "Error writing the export files: {Message}", message);
    }

    protected override Task<object?> GenerateStateAsync()
    {
        // Only file names are reported, so the same name open for two executions shows up twice.
        return Task.FromResult<object?>(new { OpenFiles = _exporters.Keys.Select(i => i.FileName).ToArray() });
    }

    /// <summary>
    /// Open exporters are disposed without FinishAsync, and the map is emptied.
    /// </summary>
    public override void OnDispose()
    {
        foreach (var exporter in _exporters.Values)
        {
            exporter.Dispose();
        }

        _exporters.Clear();
    }
}
