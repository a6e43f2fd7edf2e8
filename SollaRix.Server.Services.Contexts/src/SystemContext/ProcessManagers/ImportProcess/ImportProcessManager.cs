/*
 * Imports versioned folders of JSON command files and replays each command through whatever
 * handler the container registers for its runtime type. The Import read model supplies the last
 * processed version and the aggregate's version number; if no entry exists, a CreateImport command
 * creates one first. Each newer version folder is handled in ascending order and bracketed by
 * StartImport and FinishImport, and every processed file is recorded with ImportObject. The
 * version number returned by each of these commands is passed into the next one, so their order
 * must be kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.Imports;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace SollaRix.Server.Services.Contexts.SystemContext.ProcessManagers.ImportProcess
{
    /// <summary>
    /// Handles CheckImport, where AggregateId identifies the Import aggregate and Path names the
    /// root folder that holds one subfolder per version.
    /// </summary>
    public class ImportProcessManager: IHandleCommand<CheckImport>
    {
        private readonly ILogger _logger;
        private readonly IReadModelReader<Import> _reader;
        private readonly QualityAssuranceSetting _qsSettings;
        private readonly IHandleCommand<CreateImport> _createImportHandler;
        private readonly IHandleCommand<FinishImport> _finishImportHandler;
        private readonly IHandleCommand<ImportObject> _importObjectHandler;
        private readonly IServiceProvider _provider;

        public ImportProcessManager(ILogger<ImportProcessManager> logger, IReadModelReader<Import> reader, QualityAssuranceSetting qsSettings,
            IHandleCommand<CreateImport> createImportHandler, IHandleCommand<FinishImport> finishImportHandler,
            IHandleCommand<ImportObject> importObjectHandler, IServiceProvider provider)
        {
            _logger = logger;
            _reader = reader;
            _qsSettings = qsSettings;
            _createImportHandler = createImportHandler;
            _finishImportHandler = finishImportHandler;
            _importObjectHandler = importObjectHandler;
            _provider = provider;
        }

        public async Task<CommandResult> HandleAsync(CheckImport command)
        {
            // Looks up the Import entry whose ResponseId equals the command's AggregateId; null
            // means this import has never run.
            var currentImport = _reader.Get().FirstOrDefault(item => item.ResponseId == command.AggregateId);

            // The aggregate version number expected by the next command, replaced by every command
            // result below.
            long lastVersionNumber = 0;
            var importId = command.AggregateId;

            Version lastProcessedVersion;

            //create Import aggregate if not already existing, get last Version from Aggregate and continue importing everything after this version
            if (currentImport == null)
            {
                // With no prior import, a folder must compare above 0.0.0, so a folder named
                // 0.0.0, or 0.0 (whose missing build part compares lower), is skipped.
                lastProcessedVersion = new Version(0, 0, 0);

                // The new aggregate is created with version number 0, and the number the creation
                // returns seeds the first StartImport.
                var createCommand = new CreateImport { AggregateId = importId, VersionNumber = lastVersionNumber };
                var createImportResult = await _createImportHandler.HandleAsync(createCommand).ConfigureAwait(false);
                lastVersionNumber = createImportResult.VersionNumber;
            }
            else
            {
                // Parses the stored version string, which throws if it is not a valid version.
                lastProcessedVersion = new Version(currentImport.Version);
                lastVersionNumber = currentImport.VersionNumber;
                importId = currentImport.ResponseId;
            }

            // get all directories in import path
            var path = command.Path;
            _logger.LogTrace("Scanning {Path}", path);
            if (Directory.Exists(path) == false)
            {
                _logger.LogWarning("Could not import Files from Path {Path}. Path Does not exits", path);
                // A missing folder counts as success with version number 0, so callers carry on
                // with their later steps.
                return new CommandResult { IsSuccessful = true, ValidationResults = new List<ValidationResult>(), VersionNumber = 0 };
            }

            //only using directory name as version number and everything after last processed version
            var folders = GetVersionsFromPath(path, lastProcessedVersion);

            // If no folder is newer than the last processed version, nothing is started or
            // finished on the aggregate.
            if (folders.Any() == false)
            {
                return new CommandResult { IsSuccessful = true, ValidationResults = new List<ValidationResult>(), VersionNumber = 0 };
            }

            // iterate over each version folder from lowest version number
            foreach (var version in folders)
            {
                _logger.LogTrace("Found Version {Version}", version);

                // StartImport for this version; if its handler cannot be resolved, the number
                // passes through unchanged.
                lastVersionNumber = await StartImportAsync(importId, version, lastVersionNumber).ConfigureAwait(false);

                //for every directory load all json files and create command from  json
                var files = new DirectoryInfo(Path.Combine(path, version.ToString())).EnumerateFiles().Where(item => item.Name.EndsWith(".json")).OrderBy(item => item.Name);
                // The files are the .json entries of the folder named version.ToString(), ordered
                // by name with the default culture-sensitive comparer, so name prefixes such as 01
                // and 02 set the execution order.
                foreach (var file in files)
                {
                    _logger.LogInformation("Scanning File {Name}", file.Name);

                    // create command object by reading first
                    var lines = (await File.ReadAllTextAsync(file.FullName).ConfigureAwait(false)).Split(System.Environment.NewLine.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).ToList();
                    // The text was split on each CR and LF character with empty entries dropped,
                    // so blank lines disappear and the first non-empty line is the header; a file
                    // with no text yields null.
                    var commandHeader = lines.FirstOrDefault();
                    if (commandHeader == null)
                    {
                        _logger.LogError("File {FileName} is empty. Jumping to next file", file.FullName);
                        continue;
                    }
                    // Removes the first matching entry, which is the header itself, leaving only
                    // the payload lines.
                    lines.Remove(commandHeader);

                    ImportHeader header;
                    try
                    {
                        // The first two characters of the header line are skipped and the rest
                        // must be JSON; a line shorter than two characters throws and lands in the
                        // catch below.
                        var json = commandHeader.Substring(2); 
                        // Enums may appear as camel-case names or as integers.
                        var options = new JsonSerializerOptions { Converters = {new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true)}};
                        header = JsonSerializer.Deserialize<ImportHeader>(json, options);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Header of {FileName} is in wrong format. Jumping to next file. Check that File contains Name of Command and OS-Enum in first row", file.FullName);
                        continue;
                    }
                    
                    // When the QS setting is off, files flagged for QS-enabled servers are skipped
                    // entirely and get no ImportObject record.
                    if (header.ImportOnlyOnQsEnabled && _qsSettings.Enabled == false)
                    {
                        _logger.LogWarning("Header that File should only be imported on a QS-Enabled Server. This is NOT a QS-Enabled Server");
                        continue;
                    }

                    // A continue inside a case applies to the enclosing file loop, so a mismatched
                    // OS skips the file and leaves it unrecorded; any other enum value throws and
                    // aborts the whole import.
                    switch (header.ImportOs)
                    {
                        case ImportOsEnum.Linux:
                            if (Contract.Extentions.OperatingSystem.IsWindows())
                            {
                                _logger.LogInformation("Import of {FileName} is for Linux. Running on Windows. File is skipped", file.Name);
                                continue;
                            }
                            break;
                        case ImportOsEnum.Windows:
                            if (Contract.Extentions.OperatingSystem.IsLinux())
                            {
                                _logger.LogInformation("Import of {FileName} is for Windows. Running on Linux. File is skipped", file.Name);
                                continue;
                            }
                            break;
                        case ImportOsEnum.All:
                            //nothing to do
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(header));
                    }

                    //get proper create command, we are creating one later on as we have the command type, but need to return anonymous generic type IList<object>...

                    _logger.LogTrace("Found Header {Header}", header.CommandHeader);
                    // Type.GetType needs an assembly-qualified name unless the type lives in the
                    // calling assembly or the core library, and it returns null when nothing
                    // matches.
                    var commandType = System.Type.GetType(header.CommandHeader);
                    if (commandType == null)
                    {
                        _logger.LogError("Command Type is null for Header {Header}", header.CommandHeader);
                        continue;
                    }

                    // The remaining lines are rejoined with the platform newline to form the JSON
                    // payload.
                    var payload = string.Join(System.Environment.NewLine, lines);

                    var commandParameter = new[] { commandType };
                    var handlerType = typeof(IHandleCommand<>);
                    var constructedHandlerType = handlerType.MakeGenericType(commandParameter);
                    // Builds IHandleCommand<T> for the runtime command type and asks the container
                    // for it; an unregistered type yields null, which ends in the check below.
                    var serviceHandler = _provider.GetService(constructedHandlerType);

                    var createMethod = serviceHandler?.GetType().GetMethod("HandleAsync");
                    if (createMethod == null)
                    {
                        _logger.LogError("Could not create Handle-Method, Jumping to next file. Check that File contains Name of Command in first row and a valid Handler is registered in Container");
                        continue;
                    }
                    var listType = typeof(IList<>);
                    // TypeNameHandling.Auto lets $type properties in the payload select derived
                    // types where the declared type differs.
                    var convertRule = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
                    var constructedType = listType.MakeGenericType(commandParameter);

                    // The payload must be a JSON array of the command type; a JSON null gives a
                    // null list here, while malformed JSON throws out of the method.
                    var commandList = JsonConvert.DeserializeObject(payload, constructedType, convertRule) as System.Collections.IList;
                    if (commandList == null)
                    {
                        _logger.LogError("Could not deserialize payload to List of {Type}, Jumping to next File. Check content of {Name}", commandType.Name, file.Name);
                        continue;
                    }
                    foreach (var item in commandList)
                    {
                        //for each action we must create a new fitting handler as the type is dynamic...
                        var service = _provider.GetService(constructedHandlerType);

                        var executeMethod = service.GetType().GetMethod("HandleAsync");

                        if (executeMethod == null)
                        {
                            _logger.LogError("Could not find valid processing Method for {Type}, Jumping to next File. Check content of {Name}", commandType.Name, file.Name);
                            continue;
                        }

                        // Invokes HandleAsync by reflection with the item as its only argument,
                        // then awaits the Task<CommandResult> it returns.
                        var result = await (executeMethod.Invoke(service, new[] { item }) as Task<CommandResult>).ConfigureAwait(false);

                        // A failed item is only logged: the loop continues, and the file is still
                        // recorded as imported below.
                        if (result.IsSuccessful)
                        {
                            _logger.LogDebug("Imported Item {Type} successfully", item.GetType().Name);
                        }
                        else
                        {
                            _logger.LogError("Could not import Item {Type} -> {Results}", item.GetType().Name, string.Join(System.Environment.NewLine, result.ValidationResults.Select(x => x.ErrorMessage)));
                        }
                    }

                    // The optional pause from the header runs once per file, after all its items
                    // and before the file is recorded.
                    if (header.WaitMillisecondsAfterExecute > 0)
                    {
                        await Task.Delay(header.WaitMillisecondsAfterExecute).ConfigureAwait(false);
                    }
                    
                    // Records the processed file under this version, whether or not its items
                    // succeeded.
                    var importObjectCommand = new ImportObject { AggregateId = importId, Version = version.ToString(), Name = file.Name, VersionNumber = lastVersionNumber };
                    var importObjectCommandResult = await _importObjectHandler.HandleAsync(importObjectCommand).ConfigureAwait(false);
                    lastVersionNumber = importObjectCommandResult.VersionNumber;
                }

                // FinishImport closes the version after all its files, using the number left by
                // the last ImportObject or by StartImport.
                var finishCommand = new FinishImport { AggregateId = importId, Version = version.ToString(), VersionNumber = lastVersionNumber };
                var finisCommandResult = await _finishImportHandler.HandleAsync(finishCommand).ConfigureAwait(false);

                lastVersionNumber = finisCommandResult.VersionNumber;
                _logger.LogInformation("Import finished");
            }

            // The returned version number is 0, not the aggregate's last number.
            return new CommandResult { IsSuccessful = true, ValidationResults = new List<ValidationResult>(), VersionNumber = 0 };
        }

        private async Task<long> StartImportAsync(System.Guid importId, Version version, long lastVersionNumber)
        {
            // The StartImport handler is resolved from the provider at call time rather than
            // injected.
            var startImportHandler = _provider.GetService<IHandleCommand<StartImport>>();

            if (startImportHandler == null)
            {
                _logger.LogError("Could not get StartImport Command Handler");
                // Without a handler, nothing is started and the caller keeps its current version
                // number.
                return lastVersionNumber;
            }

            var startImportCommand = new StartImport { AggregateId = importId, Version = version.ToString(), VersionNumber = lastVersionNumber };
            var updateCommandResult = await startImportHandler.HandleAsync(startImportCommand).ConfigureAwait(false);
            lastVersionNumber = updateCommandResult.VersionNumber;
            return lastVersionNumber;
        }

        /// <summary>
        /// Example: subfolders 1.2, 1.9, 1.10, Test and tools with last processed 1.9 give only
        /// 1.10. Test is excluded case-insensitively, tools does not parse, 1.2 and 1.9 are not
        /// newer, and 1.10 has minor part 10, which is above 9.
        /// </summary>
        private static List<Version> GetVersionsFromPath(string path, Version lastProcessedVersion)
        {
            var directories = new DirectoryInfo(path);
            return directories.GetDirectories()
                .Where(item => string.Equals(item.Name, "Test", System.StringComparison.CurrentCultureIgnoreCase) == false)
                .Where(item => System.Version.TryParse(item.Name, out _)).Select(item => System.Version.Parse(item.Name))
                .Where(item => item > lastProcessedVersion).OrderBy(item => item).ToList();
        }
    }
}
