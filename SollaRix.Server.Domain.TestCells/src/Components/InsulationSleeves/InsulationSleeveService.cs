/*
 * Handles the list, get, delete and create-or-update queries and commands for insulation sleeves,
 * each running in the transaction carried by its context. The read handlers join sleeve rows with
 * electrode rows through the ToDto extension and mark the electrode as a connected item. The write
 * handlers also keep the component image store in step with the sleeves, and they post list or
 * entity change notifications after the repository writes.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.TestCells.Components.ComponentImages;
using SollaRix.Server.Domain.TestCells.Components.Electrodes;
using SollaRix.Server.Domain.TestCells.Components.Electrodes.Models;
using SollaRix.Server.Domain.TestCells.Components.InsulationSleeves.Extensions;
using SollaRix.Server.Domain.TestCells.Components.InsulationSleeves.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using Autofac;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Exceptions;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Extensions;

namespace SollaRix.Server.Domain.TestCells.Components.InsulationSleeves;

/// <summary>
///     Class responsible for loading, saving and deleting InsulationSleeve in the database.
/// </summary>
public class InsulationSleeveService : IInsulationSleeveService
{
    private readonly IInsulationSleeveRepository _insulationSleeveRepository;
    private readonly IComponentImageRepository _imageRepository;
    private readonly IElectrodeRepository _electrodeRepository;

    public InsulationSleeveService(IInsulationSleeveRepository insulationSleeveRepository, IComponentImageRepository imageRepository, IElectrodeRepository electrodeRepository)
    {
        _insulationSleeveRepository = insulationSleeveRepository;
        _imageRepository = imageRepository;
        _electrodeRepository = electrodeRepository;
    }

    public async Task<ListResult<InsulationSleeveDto>> HandleAsync(QueryContext<ListInsulationSleeveQuery> context)
    {
        var query = context.Query;
        var transaction = context.Transaction;
        var cancellationToken = context.CancellationToken;

        // Only the requested page of sleeves is loaded, filtered by the search string. All
        // electrodes are loaded in one call, so each sleeve is matched in memory instead of with a
        // query per row.
        var insulationSleeves = await _insulationSleeveRepository.LoadAllPagedAsync(query.SearchString, query.CurrentPage, query.PageSize, transaction).ConfigureAwait(false);
        var electrodes = await _electrodeRepository.LoadAllAsync(transaction).ConfigureAwait(false);

        // The count uses the same search string without paging, so TotalCount is the full number
        // of matches, for example 45 when a page shows 20.
        var totalItems = await _insulationSleeveRepository.CountAllAsync(query.SearchString, transaction).ConfigureAwait(false);

        return new ListResult<InsulationSleeveDto>
        {
            ResultItems = insulationSleeves.Select(i => i.ToDto(electrodes.FirstOrDefault(electrode => electrode.Id == i.ElectrodeId))
                .ToListResultItem().WithConnected("Electrode", i.ElectrodeId)).ToArray(),
            TotalCount = totalItems
        };
    }

    public async Task<SingleResult<InsulationSleeveDto>> HandleAsync(QueryContext<GetInsulationSleeveQuery> context)
    {
        var query = context.Query;
        var transaction = context.Transaction;

        var insulationSleeve = await _insulationSleeveRepository.LoadAsync(query.InsulationSleeveId, transaction).ConfigureAwait(false);
        if (insulationSleeve == null)
        {
            return SingleResult<InsulationSleeveDto>.Empty;
        }


        Electrode? electrode = null;
        // The electrode is fetched only when the sleeve references one. Otherwise ToDto receives
        // null.
        if (insulationSleeve.ElectrodeId.HasValue)
        {
            electrode = await _electrodeRepository.LoadAsync(insulationSleeve.ElectrodeId, transaction).ConfigureAwait(false);
        }
        
        return insulationSleeve.ToDto(electrode).ToSingleResult().WithConnected("Electrode", insulationSleeve.ElectrodeId);
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteInsulationSleeveCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        // The sleeves are loaded before the delete because their ComponentImageId values are
        // needed to remove the images, and a load after the delete would not find them.
        var insulationSleeves = await _insulationSleeveRepository.LoadEntitiesByIdsAsync(request.InsulationSleeveIds, transaction).ConfigureAwait(false);

        await _insulationSleeveRepository.DeleteManyAsync(request.InsulationSleeveIds, transaction).ConfigureAwait(false);
        await _imageRepository.DeleteManyImagesAsync(insulationSleeves.Select(item=>item.ComponentImageId), transaction).ConfigureAwait(false);

        // One list-change notification covers the whole batch, whatever number of ids was given.
        context.Notifications.AddListChange("InsulationSleeve", nameof(DeleteInsulationSleeveCommand));

        return CommandResult.Ok();
    }


    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateInsulationSleeveCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        var insulationSleeve = await _insulationSleeveRepository.LoadExistingOrDefaultAsync(request.InsulationSleeveId, transaction).ConfigureAwait(false);

        // True when no stored sleeve was found for the id. This picks the list-change notification
        // below.
        var alreadyExisted = insulationSleeve == null;

        var errors = new List<ReasonMessage>();
        // Both checks append messages to errors instead of returning. Any message ends the command
        // before any image or row is touched.
        await _insulationSleeveRepository.CheckFieldValueExistsAndNotNullAsync(nameof(Models.InsulationSleeve.Name), request.Name, request.InsulationSleeveId, errors, transaction).ConfigureAwait(false);
        await _insulationSleeveRepository.CheckFieldValueExistsAsync(nameof(Models.InsulationSleeve.PartNumber), request.PartNumber, request.InsulationSleeveId, errors, transaction).ConfigureAwait(false);
        if (errors.Any())
        {
            return CommandResult.Fail(errors.ToArray());
        }

        // The previous image is removed on every save before a new image is created from
        // ImageBase64. For a new sleeve, the id passed here is null.
        await _imageRepository.DeleteImageAsync(insulationSleeve?.ComponentImageId, transaction).ConfigureAwait(false);

        // A null or empty id gets a fresh Guid. Any other id supplied for an unknown sleeve is
        // kept, so the new row uses the caller's id.
        insulationSleeve ??= new InsulationSleeve() {Id = request.InsulationSleeveId == null || request.InsulationSleeveId == Guid.Empty  ? Guid.NewGuid() : request.InsulationSleeveId.Value};
        // The with copy keeps Id and IsPreAssembled from the loaded or new instance, since the
        // request sets neither. The name is trimmed, so " A1 " is stored as "A1".
        var newInsulationSleeve = insulationSleeve with
        {
            Name = request.Name.Trim(),
            PartNumber = request.PartNumber,
            Description = request.Description,
            ComponentImageId =  await _imageRepository.CreateImageAsync(request.ImageBase64, transaction).ConfigureAwait(false),
            ElectrodeId = request.ElectrodeId
        };
        insulationSleeve = newInsulationSleeve;

        await _insulationSleeveRepository.CreateOrUpdateAsync(insulationSleeve, transaction).ConfigureAwait(true);

        if (alreadyExisted)
        {
            context.Notifications.AddListChange("InsulationSleeve", nameof(CreateOrUpdateInsulationSleeveCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate("InsulationSleeve", insulationSleeve.Id, nameof(CreateOrUpdateInsulationSleeveCommand));
        }

        // The id is returned so that a caller creating a sleeve learns the Guid that was
        // generated.
        return EntityCommandResult.Ok(insulationSleeve.Id);
    }
}
