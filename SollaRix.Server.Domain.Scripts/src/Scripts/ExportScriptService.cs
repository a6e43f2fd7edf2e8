/*
 * Imports, duplicates and exports stored scripts, which hold either composer content (an ordered
 * list of steps) or Lua code. Scripts cross the service boundary as Base64 text: composer scripts
 * as serialized Elc2FileData, Lua scripts as plain code. A third format is only a
 * step-configuration section, which is spliced into the base Lua script loaded from the base
 * script repository. Each command handler validates first, writes through the script repository in
 * the command's transaction, then announces the change: an experiment target goes to the
 * experiment cross-domain service, and a master-data target becomes a list-change notification.
 * The export query opens and disposes its own transaction.
 */
namespace SollaRix.Server.Domain.Scripts.Scripts;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Exports;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.Contract.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Domain.Scripts.ComposerContents;
using SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;
using SollaRix.Server.Domain.Scripts.Validators;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Extensions;

public class ExportScriptService :
    IExportScriptService,
    ICommandHandler<ImportScriptCommand>,
    IQueryHandler<GetScriptExportQuery, SingleResult<GetScriptExportQueryResultDto>>,
    ICommandHandler<DuplicateScriptCommand>
{
    private readonly IScriptRepository _scriptRepository;
    private readonly ITransactionFactory _transactionFactory;
    /// <summary>
    /// Picks the validator by the static type of the command passed, so each handler reaches the
    /// validator for its own command.
    /// </summary>
    private readonly ScriptCommandValidatorCollection _validator;
    /// <summary>
    /// Supplies the base Lua script that generated or imported step configurations are spliced
    /// into.
    /// </summary>
    private readonly IComposerBaseScriptRepository _baseScriptRepository;
    private readonly IScriptExperimentCrossDomainService _scriptExperimentService;
    private readonly IScriptScriptExecutionCrossDomainService _scriptExecutionCrossDomainService;

    public ExportScriptService(
        IScriptRepository scriptRepository,
        ITransactionFactory transactionFactory,
        ScriptCommandValidatorCollection scriptCommandValidators,
        IComposerBaseScriptRepository baseScriptRepository,
        IScriptExperimentCrossDomainService scriptExperimentService,
        IScriptScriptExecutionCrossDomainService scriptExecutionCrossDomainService)
    {
        _scriptRepository = scriptRepository;
        _transactionFactory = transactionFactory;
        _validator = scriptCommandValidators;
        _baseScriptRepository = baseScriptRepository;
        _scriptExperimentService = scriptExperimentService;
        _scriptExecutionCrossDomainService = scriptExecutionCrossDomainService;
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<ImportScriptCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;

        // The list becomes the validation context's entities, giving the validator the transaction
        // and repository. The result is handed to the context before any script is written.
        var validationResult = await _validator.ValidateAsync(request, new List<object> { transaction, _scriptRepository }, context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        // Stays Guid.Empty when Files is empty. Otherwise the returned id is the one assigned in
        // the last loop pass.
        var lastScriptId = Guid.Empty;
        foreach (var file in request.Files)
        {
            // Renewed for every file before its type is checked.
            lastScriptId = Guid.NewGuid();
            if (file.ScriptType == ScriptTypeDto.Composer)
            {
                // Decodes Base64, then deserializes. A null result or a null Script throws
                // ArgumentException, which ends the whole import at that file.
                var elc2File = file.ContentBase64.DecodeBase64ToString().DeserializeWithApplicationOptions<Elc2FileData>() ?? throw new ArgumentException("Composer file could not be read");

                if (elc2File.Script == null)
                {
                    throw new ArgumentException("Composer script could not be read");
                }

                // The content is a copy of the imported script with its steps sorted ascending by
                // StepNumber, so steps read as 3, 1, 2 are stored as 1, 2, 3. A missing
                // ScriptTarget throws here.
                var script = new Models.Script
                {
                    Id = lastScriptId,
                    Name = file.Name,
                    Description = elc2File.Description,
                    Content = elc2File.Script with { Steps = elc2File.Script.Steps.OrderBy(s => s.StepNumber).ToArray() },
                    Target = request.ScriptTarget ?? throw new ArgumentException("Missing target"),
                };
                // The position is set on the object before the save, so it is stored with the
                // script.
                await ScriptCreationHelper.SetNextFreePositionAsync(script, _scriptRepository, transaction).ConfigureAwait(false);
                await _scriptRepository.CreateOrUpdateAsync(script, transaction).ConfigureAwait(false);
            }
            else if (file.ScriptType == ScriptTypeDto.Lua)
            {
                // A Lua file is stored verbatim as code, with an empty description.
                var luaConf = file.ContentBase64.DecodeBase64ToString();

                var script = new Models.Script
                {
                    Id = lastScriptId,
                    Name = file.Name,
                    Description = string.Empty,
                    Content = new LuaScriptContent { Code = luaConf },
                    Target = request.ScriptTarget ?? throw new ArgumentException("Missing target"),
                };
                await ScriptCreationHelper.SetNextFreePositionAsync(script, _scriptRepository, transaction).ConfigureAwait(false);
                await _scriptRepository.CreateOrUpdateAsync(script, transaction).ConfigureAwait(false);
            }
            else if (file.ScriptType == ScriptTypeDto.ElcConf)
            {
                // The decoded text is only a step-configuration section. It replaces that section
                // in the base script, which is loaded again for each such file.
                var luaconf = file.ContentBase64.DecodeBase64ToString();
                var baseScript = await _baseScriptRepository.LoadAsync(transaction).ConfigureAwait(false);
                var script = new Models.Script
                {
                    Id = lastScriptId,
                    Name = file.Name,
                    Description = string.Empty,
                    Content = new LuaScriptContent { Code = baseScript.ReplaceStepConfigurationSection(luaconf) },
                    Target = request.ScriptTarget ?? throw new ArgumentException("Missing target"),
                };
                await ScriptCreationHelper.SetNextFreePositionAsync(script, _scriptRepository, transaction).ConfigureAwait(false);
                await _scriptRepository.CreateOrUpdateAsync(script, transaction).ConfigureAwait(false);
            }
        }

        // Runs once after the loop and depends only on the request's target. Any other target type
        // raises neither notification.
        if (request.ScriptTarget is ExperimentScriptTarget s1)
        {
            await _scriptExperimentService.ScriptInExperimentChangedAsync(s1.ExperimentId, nameof(ImportScriptCommand)).ConfigureAwait(false);
        }

        if (request.ScriptTarget is MasterDataScriptTarget)
        {
            context.Notifications.AddListChange(nameof(Models.Script), nameof(ImportScriptCommand));
        }

        // Returns the validation warnings together with the id of the last script.
        return validationResult.ToCommandResult(lastScriptId);
    }

    /// <summary>
    /// Loads the experiment group's scripts and the default temperature once, then saves only the
    /// scripts it changed, one call each.
    /// </summary>
    public async Task TrySetDefaultScriptTemperaturesAsync(Guid experimentId, Guid groupId, SharedTransaction transaction)
    {
        var experimentScripts = await _scriptRepository.LoadAllByExperimentAsync(experimentId, groupId, transaction).ConfigureAwait(false);
        var temperature = await _scriptExperimentService.GetDefaultStartTemperatureForScriptAsync(experimentId, groupId, transaction).ConfigureAwait(false);
        // Scripts without a start temperature take the chamber's common set point (no wait); with
        // no common set point they stay without one and nothing is saved.
        foreach (var es in experimentScripts.Where(i => i.Target.AsExperimentTarget().StartTemperature == null))
        {
            es.Target.AsExperimentTarget().StartTemperature = temperature == null ? null : new ExperimentScriptStartTemperature { Temperature = temperature.Value, WaitInMinutes = 0 };
            if (es.Target.AsExperimentTarget().StartTemperature != null)
            {
                await _scriptRepository.CreateOrUpdateAsync(es, transaction).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Copies an existing script under a new id and can convert its content on the way. Name,
    /// description and template target can be replaced as part of the copy.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<DuplicateScriptCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        // The script is loaded before validation, but a missing script only throws after
        // validation has passed.
        var script = await _scriptRepository.LoadAsync(request.ScriptId, transaction).ConfigureAwait(false);
        var validationResult = await _validator.ValidateAsync(request, new List<object> { transaction, _scriptRepository, _scriptExperimentService }, context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        if (script == null)
        {
            throw new Exception($"Script with id {request.ScriptId} was not found");
        }

        // The copy is never marked built-in. It goes to master data when the request names no
        // target.
        var newScript = script with
        {
            Id = Guid.NewGuid(),
            Target = request.ScriptTarget ?? new MasterDataScriptTarget(),
            IsBuiltin = false,
        };

        // The position is computed for the copy's target, not the source's.
        await ScriptCreationHelper.SetNextFreePositionAsync(newScript, _scriptRepository, transaction).ConfigureAwait(false);

        // Composer to Lua runs the generator against the base script. Composer to Composer and Lua
        // to Lua keep the content as is.
        if (script.Content is ComposerScriptContent composer && request.TargetScriptType == ScriptTypeDto.Lua)
        {
            var luaScript = ScriptConversionHelper.ConvertComposerToLua(await _baseScriptRepository.LoadAsync(transaction).ConfigureAwait(false), composer);
            newScript = newScript with { Content = new LuaScriptContent { Code = luaScript } };
        }
        else if (script.Content is ComposerScriptContent c2 && request.TargetScriptType == ScriptTypeDto.Composer)
        {
            newScript = newScript with { Content = c2 };
        }
        else if (script.Content is LuaScriptContent l && request.TargetScriptType == ScriptTypeDto.Lua)
        {
            newScript = newScript with { Content = l };
        }
        else
        {
            // Reached for Lua to Composer and for any other pairing, for example a null
            // TargetScriptType.
            throw new Exception($"Converting to target type {request.TargetScriptType} not supported");
        }

        // rename new script if a new name is provided
        if (!string.IsNullOrWhiteSpace(request.Name))
        {
            newScript = newScript with { Name = request.Name.Trim() };
        }

        // Unlike the name, the description is not trimmed.
        if (!string.IsNullOrWhiteSpace(request.Description))
        {
            newScript = newScript with { Description = request.Description };
        }

        // Applies only when both the source and the copy target an experiment.
        if (script.Target is ExperimentScriptTarget sourceExperimentScriptTarget
            && newScript.Target is ExperimentScriptTarget targetExperimentScriptTarget
        )
        {
            // Looked up for the source script in the source experiment. If it exists, the copy's
            // template points at that data view. Otherwise the copy keeps the source's template
            // target.
            var dataViewId = await _scriptExecutionCrossDomainService.GetDefaultDataViewAsync(sourceExperimentScriptTarget.ExperimentId, request.ScriptId, transaction).ConfigureAwait(false);

            if (dataViewId != null)
            {
                targetExperimentScriptTarget.TemplateTarget = new DataViewTemplateSource
                {
                    DataViewId = dataViewId.Value,
                };
            }
            else
            {
                targetExperimentScriptTarget.TemplateTarget = sourceExperimentScriptTarget.TemplateTarget;
            }
        }

        await _scriptRepository.CreateOrUpdateAsync(newScript, transaction).ConfigureAwait(false);

        // This tests the request's target, not the defaulted one. A request without a target
        // creates a master-data copy but adds no list-change notification.
        if (request.ScriptTarget is ExperimentScriptTarget s1)
        {
            await _scriptExperimentService.ScriptInExperimentChangedAsync(s1.ExperimentId, nameof(DuplicateScriptCommand)).ConfigureAwait(false);
        }

        if (request.ScriptTarget is MasterDataScriptTarget)
        {
            context.Notifications.AddListChange(nameof(Models.Script), nameof(DuplicateScriptCommand));
        }

        return EntityCommandResult.Ok(newScript.Id);
    }

    /// <summary>
    /// Builds one export file per requested id, in request order. Each file is Base64 text in the
    /// format chosen by TargetScriptType.
    /// </summary>
    public async Task<SingleResult<GetScriptExportQueryResultDto>> HandleAsync(QueryContext<GetScriptExportQuery> context)
    {
        var request = context.Query;
        // The query runs in its own transaction, which the finally block disposes on success and
        // on error.
        var transaction = _transactionFactory.Create();
        try
        {
            var resultFiles = new List<GetScriptExportQueryResultFile>();
            foreach (var id in request.ScriptIds)
            {
                var script = await _scriptRepository.LoadAsync(id, transaction).ConfigureAwait(false);
                if (script == null)
                {
                    // A single unknown id fails the whole export, and no files are returned.
                    throw new Exception($"Script with id {id} was not found");
                }

                // Content of any type other than these two adds no file for that id.
                switch (script.Content)
                {
                    case ComposerScriptContent c:
                        if (c == null)
                        {
                            throw new Exception($"No composer content found for id {id} and name {script.Name}");
                        }

                        if (request.TargetScriptType == ScriptTypeDto.Lua)
                        {
                            // The base script is loaded again for every composer script that is
                            // converted.
                            var baseScript = await _baseScriptRepository.LoadAsync(transaction).ConfigureAwait(false);
                            var elcConf = ScriptConversionHelper.ConvertComposerToLua(baseScript, c);
                            resultFiles.Add(new GetScriptExportQueryResultFile(script.Id, ScriptTypeDto.Lua, script.Name, elcConf.EncodeStringToBase64()));
                        }
                        else
                        {
                            // A null description is written as an empty string, so a re-import
                            // gets a non-null description.
                            var file = new Elc2FileData(script.Description ?? string.Empty, c);
                            resultFiles.Add(new GetScriptExportQueryResultFile(script.Id, ScriptTypeDto.Composer, script.Name, file.SerializeWithPrettyOptions().EncodeStringToBase64()));
                        }

                        break;

                    case LuaScriptContent l:
                        if (l == null)
                        {
                            throw new Exception($"No lua content found for id {id} and name {script.Name}");
                        }

                        // Lua content is exported as Lua whatever TargetScriptType asks for.
                        resultFiles.Add(new GetScriptExportQueryResultFile(script.Id, ScriptTypeDto.Lua, script.Name, l.Code.EncodeStringToBase64()));
                        break;
                }
            }

            return new GetScriptExportQueryResultDto(resultFiles.ToArray());
        }
        finally
        {
            transaction?.Dispose();
        }
    }
}
