/*
 * Maps integration-level script commands and queries (duplicate, import, delete, update, list,
 * get, export, base-script export) onto the internal script commands and queries. Most handlers
 * first turn the integration target into an IScriptTarget with ResolveScriptTargetAsync and a Ref
 * into a loaded Script with ResolveScriptAsync. A failed resolution becomes a validation failure
 * or an empty result, and the real work then runs as a child command or query through the command
 * executor with the caller's context. Successful duplicate, delete and update runs record a
 * "Script" entity update notification, and repository reads use the context's shared transaction.
 */
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Exports;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Integrations.References;
using SollaRix.Server.Domain.Scripts.ComposerContents;
using SollaRix.Server.Domain.Scripts.Contract.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Domain.Scripts.Scripts;
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Exceptions;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Integrations.Integration;

/// <summary>
/// One instance serves as handler for four commands and four queries, all sharing the same
/// repositories and command executor.
/// </summary>
public class ScriptIntegrationService :
	IScriptIntegrationService,
	ICommandHandler<DuplicateScriptIntegrationCommand>,
	ICommandHandler<ImportScriptIntegrationCommand>,
	ICommandHandler<DeleteScriptIntegrationCommand>,
	ICommandHandler<UpdateScriptIntegrationCommand>,
	IListQueryHandler<ListScriptDetailsIntegrationQuery, IntegrationScriptDetailsDto>,
	ISingleQueryHandler<GetScriptDetailsIntegrationQuery, IntegrationScriptDetailsDto>,
	ISingleQueryHandler<ExportScriptIntegrationQuery, ExportScriptIntegrationQueryResultDto>,
	ISingleQueryHandler<ExportBaseScriptIntegrationQuery, ExportBaseScriptIntegrationQueryResultDto>
{
	private readonly IScriptRepository _scriptRepository;
	private readonly IExperimentRepository _experimentRepository;
	private readonly ICommandExecutor _commandExecutor;
	/// <summary>
	/// Used only by the base-script export query, which reads the stored base script as a single
	/// string.
	/// </summary>
	private readonly IComposerBaseScriptRepository _baseScriptRepository;

	public ScriptIntegrationService(
		IScriptRepository scriptRepository,
		IExperimentRepository experimentRepository,
		ICommandExecutor commandExecutor,
		IComposerBaseScriptRepository baseScriptRepository)
	{
		_scriptRepository = scriptRepository;
		_experimentRepository = experimentRepository;
		_commandExecutor = commandExecutor;
		_baseScriptRepository = baseScriptRepository;
	}

	public async Task<ICommandResult> HandleAsync(CommandContext<DuplicateScriptIntegrationCommand> context)
	{
		var transaction = context.Transaction;
		var cmd = context.Command;

		// The source target must be resolved before the source script, because a NameRef is looked
		// up by name inside that target.
		var sourceTarget = await ResolveScriptTargetAsync(cmd.SourceLocation, transaction).ConfigureAwait(false);
		if (sourceTarget is null)
		{
			return CommandResult.ValidationFailed(
				"Invalid source script location",
				nameof(DuplicateScriptIntegrationCommand),
				"sourceLocation");
		}

		// An IdRef loads the script by id regardless of sourceTarget; a NewRef resolves to null
		// and so ends here as "Source script not found".
		var sourceScript = await ResolveScriptAsync(cmd.SourceRef, sourceTarget, transaction).ConfigureAwait(false);
		if (sourceScript is null)
		{
			return CommandResult.ValidationFailed(
				"Source script not found",
				nameof(DuplicateScriptIntegrationCommand),
				"sourceRef");
		}

		var targetTarget = await ResolveScriptTargetAsync(cmd.TargetLocation, transaction).ConfigureAwait(false);
		if (targetTarget is null)
		{
			return CommandResult.ValidationFailed(
				"Invalid script target",
				nameof(DuplicateScriptIntegrationCommand),
				"targetLocation");
		}

		// An unknown script type throws NotSupportedException instead of returning a validation
		// failure.
		var scriptType = cmd.TargetScriptType switch
		{
			IntegrationScriptType.Lua => ScriptTypeDto.Lua,
			IntegrationScriptType.Composer => ScriptTypeDto.Composer,
			_ => throw new NotSupportedException($"Unsupported script type: {cmd.TargetScriptType}")
		};

		// The child command receives the parent context, so it runs under the same transaction and
		// notifications.
		var result = await _commandExecutor.ExecuteChildCommandAsync(
			new DuplicateScriptCommand
			{
				ScriptId = sourceScript.Id,
				Name = cmd.Name,
				Description = cmd.Description,
				TargetScriptType = scriptType,
				ScriptTarget = targetTarget
			}, context).ConfigureAwait(false);

		if (result.HasError)
		{
			return result;
		}

		// Only an EntityCommandResult counts as success here; its EntityId is the new script's id,
		// which goes into the notification. An AcceptedCommandResult or any other result type
		// throws.
		switch (result)
		{
			case AcceptedCommandResult:
				throw new InvalidOperationException("AcceptedCommandResult should not be returned on DuplicateScriptCommand");
			case EntityCommandResult entityResult:
				var scriptId = entityResult.EntityId;
				context.Notifications.AddEntityUpdate("Script", scriptId, nameof(DuplicateScriptIntegrationCommand));
				return entityResult;
			default:
				throw new ArgumentOutOfRangeException(nameof(result));
		}
	}

	public async Task<ICommandResult> HandleAsync(CommandContext<ImportScriptIntegrationCommand> context)
	{
		var transaction = context.Transaction;
		var cmd = context.Command;

		var scriptTarget = await ResolveScriptTargetAsync(cmd.ScriptTarget, transaction).ConfigureAwait(false);
		if (scriptTarget is null)
		{
			return CommandResult.ValidationFailed(
				"Invalid script target",
				nameof(ImportScriptIntegrationCommand),
				"scriptTarget");
		}

		var file = cmd.File;

		// Looking the file name up in the resolved target decides the ScriptId passed on: the
		// existing script's id when one matches, otherwise null, so re-importing the same name
		// addresses the same script.
		var existingScript = await _scriptRepository.LoadByNameAsync(file.Name, scriptTarget, transaction).ConfigureAwait(false);

		Guid? scriptId = existingScript?.Id;

		// ContentBase64 is decoded to text. Composer text is deserialized as Elc2FileData and its
		// Script is used, and a null file or a null Script throws ArgumentException. Lua text
		// becomes the code unchanged.
		var content = file.ContentBase64.DecodeBase64ToString();
		IScriptContent scriptContent = file.ScriptType switch
		{
			IntegrationScriptType.Composer =>
				content.DeserializeWithApplicationOptions<Elc2FileData>()?.Script
				?? throw new ArgumentException("Composer file could not be read"),
			IntegrationScriptType.Lua => new LuaScriptContent { Code = content },
			_ => throw new NotSupportedException($"Unsupported script type: {file.ScriptType}")
		};

		// For Composer files the description comes from a second deserialization of the same text;
		// Lua imports always get an empty description.
		var result = await _commandExecutor.ExecuteChildCommandAsync(
			new CreateOrUpdateScriptCommand
			{
				ScriptId = scriptId,
				Name = file.Name,
				Description = file.ScriptType == IntegrationScriptType.Composer
					? content.DeserializeWithApplicationOptions<Elc2FileData>()?.Description
					: string.Empty,
				Content = scriptContent,
				ScriptTarget = scriptTarget
			}, context).ConfigureAwait(false);

		if (result.HasError)
		{
			return result;
		}

		// Unlike duplicate, only an AcceptedCommandResult is passed back, and any other non-error
		// result throws. No notification is added here.
		switch (result)
		{
			case AcceptedCommandResult acceptedCommand:
				return acceptedCommand;
			default:
				throw new ArgumentOutOfRangeException(result.GetType().Name);
		}
	}

	public async Task<ListResult<IntegrationScriptDetailsDto>> HandleAsync(
		QueryContext<ListScriptDetailsIntegrationQuery> context)
	{
		var query = context.Query;
		// A missing Page falls back to index 0 and size 20; for example, Page = { PageIndex = 3,
		// PageSize = 50 } is passed through unchanged as 3 and 50.
		var result = await _commandExecutor.ExecuteChildQueryAsync(
			new ListScriptsQuery()
			{
				SearchString = query.SearchTerm,
				CurrentPage = query.Page?.PageIndex ?? 0,
				PageSize = query.Page?.PageSize ?? 20
			}, context).ConfigureAwait(false);

		// Items are mapped one by one with ToIntegrationDto, which throws on an unknown script
		// type. TotalCount is copied as reported by the child query.
		return new ListResult<IntegrationScriptDetailsDto>
		{
			Items = result.Items.Select(ToIntegrationDto).ToArray(),
			TotalCount = result.TotalCount
		};
	}

	public async Task<SingleResult<IntegrationScriptDetailsDto>> HandleAsync(
		QueryContext<GetScriptDetailsIntegrationQuery> context)
	{
		var transaction = context.Transaction;
		var query = context.Query;

		// The target hint is always master data, so a NameRef finds only master-data scripts,
		// while an IdRef loads any script by id.
		var script = await ResolveScriptAsync(query.Ref, new MasterDataScriptTarget(), transaction).ConfigureAwait(false);
		if (script is null)
		{
			return SingleResult<IntegrationScriptDetailsDto>.Empty;
		}

		// The script is fetched again as a list item so that the same ToIntegrationDto mapping as
		// the list query applies.
		var result = await _commandExecutor.ExecuteChildQueryAsync(
			new GetSingleScriptListItemQuery
			{
				ScriptId = script.Id
			}, context).ConfigureAwait(false);

		if (result.Result is null)
		{
			return SingleResult<IntegrationScriptDetailsDto>.Empty;
		}

		return ToIntegrationDto(result.Result);
	}

	public async Task<ICommandResult> HandleAsync(CommandContext<DeleteScriptIntegrationCommand> context)
	{
		var transaction = context.Transaction;
		var cmd = context.Command;

		var scriptTarget = await ResolveScriptTargetAsync(cmd.ScriptTarget, transaction).ConfigureAwait(false);
		if (scriptTarget is null)
		{
			return CommandResult.ValidationFailed(
				"Invalid script target",
				nameof(DeleteScriptIntegrationCommand),
				"scriptTarget");
		}

		var script = await ResolveScriptAsync(cmd.Ref, scriptTarget, transaction).ConfigureAwait(false);
		if (script is null)
		{
			return CommandResult.ValidationFailed(
				"Script not found",
				nameof(DeleteScriptIntegrationCommand),
				"ref");
		}

		// An IdRef loads a script without regard to scriptTarget, so this confirms that the script
		// belongs to the requested scope. Master data needs a master-data script, and an
		// experiment target needs the same experiment id and cell group id. Any other target kind
		// passes.
		var scopeMatches = scriptTarget switch
		{
			MasterDataScriptTarget => script.Target is MasterDataScriptTarget,
			ExperimentScriptTarget et => script.Target is ExperimentScriptTarget ex &&
			                             ex.ExperimentId == et.ExperimentId &&
			                             ex.ExperimentCellGroupId == et.ExperimentCellGroupId,
			_ => true
		};
		// A scope mismatch is reported with the same message and field as a missing script.
		if (!scopeMatches)
		{
			return CommandResult.ValidationFailed(
				"Script not found",
				nameof(DeleteScriptIntegrationCommand),
				"ref");
		}

		// Deletion goes through the bulk delete command with a one-element id array.
		var result = await _commandExecutor.ExecuteChildCommandAsync(
			new DeleteScriptCommand
			{
				ScriptIds = [script.Id]
			}, context).ConfigureAwait(false);

		if (result.HasError)
		{
			return result;
		}

		// The notification is added only after the child command succeeds.
		context.Notifications.AddEntityUpdate("Script", script.Id, nameof(DeleteScriptIntegrationCommand));
		return CommandResult.Ok();
	}

	public async Task<ICommandResult> HandleAsync(CommandContext<UpdateScriptIntegrationCommand> context)
	{
		var transaction = context.Transaction;
		var cmd = context.Command;

		var scriptTarget = await ResolveScriptTargetAsync(cmd.ScriptTarget, transaction).ConfigureAwait(false);
		if (scriptTarget is null)
		{
			return CommandResult.ValidationFailed(
				"Invalid script target",
				nameof(UpdateScriptIntegrationCommand),
				"scriptTarget");
		}

		var script = await ResolveScriptAsync(cmd.Ref, scriptTarget, transaction).ConfigureAwait(false);
		if (script is null)
		{
			return CommandResult.ValidationFailed(
				"Script not found for the provided reference",
				nameof(UpdateScriptIntegrationCommand),
				"ref");
		}

		// Same scope check as in delete: the script must live in the requested master-data or
		// experiment cell group scope.
		var scopeMatches = scriptTarget switch
		{
			MasterDataScriptTarget => script.Target is MasterDataScriptTarget,
			ExperimentScriptTarget et => script.Target is ExperimentScriptTarget ex &&
			                             ex.ExperimentId == et.ExperimentId &&
			                             ex.ExperimentCellGroupId == et.ExperimentCellGroupId,
			_ => true
		};
		if (!scopeMatches)
		{
			return CommandResult.ValidationFailed(
				"Script not found for the provided reference",
				nameof(UpdateScriptIntegrationCommand),
				"ref");
		}

		// Only name and description can change. A null field keeps the stored value, so Name =
		// null with Description = "x" keeps the name and sets the description to "x". Content and
		// target are always taken from the stored script.
		var updatedScript = await _commandExecutor.ExecuteChildCommandAsync(
			new CreateOrUpdateScriptCommand
			{
				ScriptId = script.Id,
				Name = cmd.Name ?? script.Name,
				Description = cmd.Description ?? script.Description,
				Content = script.Content,
				ScriptTarget = script.Target
			}, context).ConfigureAwait(false);

		if (updatedScript.HasError)
		{
			return updatedScript;
		}

		context.Notifications.AddEntityUpdate("Script", script.Id, nameof(UpdateScriptIntegrationCommand));

		return CommandResult.Ok();
	}

	/// <summary>
	/// Used by export; an unrecognized ScriptTypeDto throws instead of being mapped to a default.
	/// </summary>
	private static IntegrationScriptType ToIntegrationScriptType(ScriptTypeDto type) => type switch
	{
		ScriptTypeDto.Lua => IntegrationScriptType.Lua,
		ScriptTypeDto.Composer => IntegrationScriptType.Composer,
		_ => throw new NotSupportedException($"Unsupported script type: {type}")
	};

	/// <summary>
	/// Ref is always an IdRef built from the script id, even when the caller referred to the script
	/// by name.
	/// </summary>
	private static IntegrationScriptDetailsDto ToIntegrationDto(ScriptListItemDto script)
	{
		return new IntegrationScriptDetailsDto()
		{
			Id = script.Id,
			Ref = new IdRef { Value = script.Id },
			Name = script.Name,
			Description = script.Description,
			ScriptType = script.ScriptType switch
			{
				ScriptTypeDto.Lua => IntegrationScriptType.Lua,
				ScriptTypeDto.Composer => IntegrationScriptType.Composer,
				_ => throw new NotSupportedException($"Unsupported script type: {script.ScriptType}")
			}
		};
	}

	/// <summary>
	/// targetHint is used only for a NameRef; an IdRef ignores it, a NewRef always yields null, and
	/// any other Ref type throws.
	/// </summary>
	private async Task<Script?> ResolveScriptAsync(Ref scriptRef, IScriptTarget targetHint, SharedTransaction transaction)
	{
		return scriptRef switch
		{
			IdRef id => await _scriptRepository.LoadAsync(id.Value, transaction).ConfigureAwait(false),
			NameRef name => await _scriptRepository.LoadByNameAsync(name.Value, targetHint, transaction).ConfigureAwait(false),
			NewRef => null,
			_ => throw new NotSupportedException($"Unsupported reference type: {scriptRef.GetType().Name}")
		};
	}

	/// <summary>
	/// A master-data target needs no lookup. An experiment target yields null when its experiment
	/// cannot be loaded, and handlers turn that null into a validation failure or an empty result.
	/// Any other target DTO throws.
	/// </summary>
	private async Task<IScriptTarget?> ResolveScriptTargetAsync(
		IIntegrationScriptTarget targetDto,
		SharedTransaction transaction)
	{
		return targetDto switch
		{
			IntegrationMasterDataScriptTarget => new MasterDataScriptTarget(),
			IntegrationExperimentScriptTarget experimentTarget => await ResolveExperimentTargetAsync(experimentTarget, transaction).ConfigureAwait(false),
			_ => throw new NotSupportedException($"Unsupported script target type: {targetDto.GetType().Name}")
		};

		async Task<IScriptTarget?> ResolveExperimentTargetAsync(
			IntegrationExperimentScriptTarget target,
			SharedTransaction transaction)
		{
			var experiment = await LoadExperimentByRefAsync(target.ExperimentRef, transaction).ConfigureAwait(false);
			if (experiment is null)
			{
				return null;
			}

			// The group id comes from ReferenceResolver. When no group in the experiment has that
			// id, the initial group name becomes an empty string, while the id is still used.
			var groupId = ReferenceResolver.ResolveGroup(target.GroupRef, experiment);
			var group = experiment.Groups.FirstOrDefault(g => g.Id == groupId);

			// The experiment and group names are recorded as initial names alongside the ids, and
			// Position is always 0.
			return new ExperimentScriptTarget
			{
				ExperimentId = experiment.Id,
				ExperimentInitialName = experiment.Name,
				ExperimentCellGroupId = groupId,
				ExperimentCellGroupInitialName = group?.Name ?? string.Empty,
				Position = 0
			};
		}
	}

	/// <summary>
	/// A NameRef is looked up through LoadAllPagedAsync with the name and the arguments 0 and 100.
	/// The first returned experiment whose Name equals the name exactly, by case-sensitive ordinal
	/// comparison, is taken, and null is returned when none matches.
	/// </summary>
	private async Task<Experiment?> LoadExperimentByRefAsync(Ref experimentRef, SharedTransaction transaction)
	{
		return experimentRef switch
		{
			IdRef id => await _experimentRepository.LoadAsync(id.Value, transaction).ConfigureAwait(false),
			NameRef name => (await _experimentRepository.LoadAllPagedAsync(name.Value, 0, 100, transaction).ConfigureAwait(false))
				.FirstOrDefault(e => e.Name == name.Value),
			NewRef => null,
			_ => throw new NotSupportedException($"Unsupported reference type: {experimentRef.GetType().Name}")
		};
	}

	public async Task<SingleResult<ExportScriptIntegrationQueryResultDto>> HandleAsync(
		QueryContext<ExportScriptIntegrationQuery> context)
	{
		var transaction = context.Transaction;
		var query = context.Query;

		var target = await ResolveScriptTargetAsync(query.ScriptTarget, transaction).ConfigureAwait(false);
		if (target is null)
		{
			return SingleResult<ExportScriptIntegrationQueryResultDto>.Empty;
		}

		// Unlike an unresolved target, which returns Empty, a script that cannot be resolved makes
		// this call throw InvalidOperationException.
		var scriptId = await GetScriptIdByRefAndTargetAsync(query.Ref, target, transaction).ConfigureAwait(false);

		var result = await _commandExecutor.ExecuteChildQueryAsync(
			new GetScriptExportQuery
			{
				ScriptIds = [scriptId]
			}, context).ConfigureAwait(false);

		// The result must hold exactly one export. A null result or a count of 0, 2 or more
		// returns Empty, so the index below is in range.
		if (result.Result?.Exports.Length != 1)
		{
			return SingleResult<ExportScriptIntegrationQueryResultDto>.Empty;
		}

		// The export content is passed through already Base64-encoded, and the Ref is rebuilt as
		// an IdRef from the exported script id.
		var file = result.Result.Exports[0];

		return new ExportScriptIntegrationQueryResultDto(
			new ExportScriptIntegrationQueryResultFileDto
			{
				Ref = new IdRef { Value = file.ScriptId },
				Name = file.Name,
				ScriptType = ToIntegrationScriptType(file.ScriptType),
				ContentBase64 = file.ContentBase64
			});
	}

	/// <summary>
	/// Wraps ResolveScriptAsync for callers that need a guaranteed id: a NewRef or an unmatched
	/// reference throws instead of returning null.
	/// </summary>
	private async Task<Guid> GetScriptIdByRefAndTargetAsync(Ref scriptRef, IScriptTarget scriptTarget, SharedTransaction transaction)
	{
		var script = await ResolveScriptAsync(scriptRef, scriptTarget, transaction).ConfigureAwait(false);
		if (script is null)
		{
			throw new InvalidOperationException($"Script not found for ref {scriptRef} in target {scriptTarget.GetType().Name}");
		}

		return script.Id;
	}

	public async Task<SingleResult<ExportBaseScriptIntegrationQueryResultDto>> HandleAsync(
		QueryContext<ExportBaseScriptIntegrationQuery> context)
	{
		var transaction = context.Transaction;

		// The base script is stored as plain text. Null or empty text yields Empty, and otherwise
		// the text is Base64-encoded for the response.
		var baseScriptContent = await _baseScriptRepository.LoadAsync(transaction).ConfigureAwait(false);

		if (string.IsNullOrEmpty(baseScriptContent))
		{
			return SingleResult<ExportBaseScriptIntegrationQueryResultDto>.Empty;
		}

		return new ExportBaseScriptIntegrationQueryResultDto
		{
			ContentBase64 = baseScriptContent.EncodeStringToBase64()
		};
	}
}
