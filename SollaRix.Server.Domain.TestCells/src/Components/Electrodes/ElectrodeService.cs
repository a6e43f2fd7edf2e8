/*
 * Handles listing, fetching, deleting and creating-or-updating electrodes by calling an electrode
 * repository and a component-image repository, each time within the transaction carried by the
 * context. Queries map stored electrodes to DTOs. Commands validate input, save the electrode,
 * keep its linked image in step and record change notifications on the context.
 */
namespace SollaRix.Server.Domain.TestCells.Components.Electrodes;

using Models;
using Utils.Server.Database;
using Common;
using Commands;
using Commands.Contract;
using Utils.Common.CQRS;
using Extensions;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using Utils.Server.Extensions;

public class ElectrodeService :
	IElectrodeService,
	IListQueryHandler<ListElectrodesQuery, ElectrodeDto>,
    ISingleQueryHandler<GetElectrodeQuery, ElectrodeDto>,
	ICommandHandler<DeleteElectrodeCommand>,
    ICommandHandler<CreateOrUpdateElectrodeCommand>
{
    private readonly IElectrodeRepository _electrodeRepository;
    private readonly Components.ComponentImages.IComponentImageRepository _imageRepository;
    public ElectrodeService(IElectrodeRepository electrodeRepository, Components.ComponentImages.IComponentImageRepository imageRepository)
    {
        _electrodeRepository = electrodeRepository;
        _imageRepository = imageRepository;
    }

    public async Task<ListResult<ElectrodeDto>> HandleAsync(QueryContext<ListElectrodesQuery> context)
    {
        var request = context.Query;
        var trans = context.Transaction;
        // The page and the total use the same search string, so TotalCount counts every match, not
        // just the items on this page.
        var cells = await _electrodeRepository.LoadAllPagedAsync(request.SearchString, request.CurrentPage, request.PageSize, trans).ConfigureAwait(false);
        var total = await _electrodeRepository.CountAllAsync(request.SearchString, trans).ConfigureAwait(false);
        return new ListResult<ElectrodeDto>()
        {
            Items = cells.Select(i => i.ToDto()).ToArray(),
            TotalCount = total
        };
    }

    public async Task<SingleResult<ElectrodeDto>> HandleAsync(QueryContext<GetElectrodeQuery> context)
    {
        var request = context.Query;
        var trans = context.Transaction;
        var electrode = await _electrodeRepository.LoadAsync(request.ElectrodeId, trans).ConfigureAwait(false);
        if (electrode is null)
        {
            // An unknown id gives an empty result rather than an error.
            return SingleResult<ElectrodeDto>.Empty;
        }

        return electrode.ToDto();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteElectrodeCommand> context)
    {
        var request = context.Command;
        var trans = context.Transaction;

        // The electrodes are loaded before the delete so their image ids are still available for
        // the image cleanup that follows.
        var electrodes = await _electrodeRepository.LoadEntitiesByIdsAsync(request.ElectrodeIds, trans).ConfigureAwait(false);

        await _electrodeRepository.DeleteManyAsync(request.ElectrodeIds, trans, false).ConfigureAwait(false);

        await _imageRepository.DeleteManyImagesAsync(electrodes.Select(item => item.ComponentImageId), trans).ConfigureAwait(false);

        context.Notifications.AddListChange("Electrode", nameof(DeleteElectrodeCommand));

        return CommandResult.Ok();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateElectrodeCommand> context)
    {
        var request = context.Command;
        var trans = context.Transaction;

        // A null result means no stored electrode exists, and the rest of the method treats the
        // request as a create.
        var electrode = await _electrodeRepository.LoadExistingOrDefaultAsync(request.ElectrodeId, trans)
            .ConfigureAwait(false);

        var reasonMessages = new List<Utils.Common.Reasons.ReasonMessage>();

        // Both checks add any conflicts to the shared reasonMessages list, so every problem is
        // reported in one failure. Name uses the not-null variant and PartNumber the plain one.
        await _electrodeRepository.CheckFieldValueExistsAndNotNullAsync(nameof(Models.Electrode.Name), request.Name, request.ElectrodeId, reasonMessages, trans)
            .ConfigureAwait(false);

        await _electrodeRepository.CheckFieldValueExistsAsync(nameof(Models.Electrode.PartNumber), request.PartNumber, request.ElectrodeId, reasonMessages, trans)
            .ConfigureAwait(false);

        if (reasonMessages.Any())
        {
            return CommandResult.Fail([..reasonMessages]);
        }

        // Any existing image is removed and a new one is built from ImageBase64 below, so a
        // successful update always replaces the image. For a new electrode the id passed here is
        // null.
        await _imageRepository.DeleteImageAsync(electrode?.ComponentImageId, trans).ConfigureAwait(false);

        var isNew = electrode is null;

        // A null or Guid.Empty request id gets a fresh Guid. Any other id is kept, so a caller can
        // create an electrode under an id it chose.
        electrode ??= new Models.Electrode()
        {
            Id = request.ElectrodeId is null || request.ElectrodeId == Guid.Empty ? Guid.NewGuid() : request.ElectrodeId.Value
        };

        // The with expression copies the loaded or new record and replaces only these fields. Name
        // is trimmed, while PartNumber and Description are stored as given.
        var update = electrode with
        {
            Name = request.Name.Trim(),
			PartNumber = request.PartNumber,
            Description = request.Description,
			ComponentImageId = await _imageRepository.CreateImageAsync(request.ImageBase64, trans).ConfigureAwait(false)
        };

        electrode = update;

        await _electrodeRepository.CreateOrUpdateAsync(electrode, trans).ConfigureAwait(true);

        // A new electrode raises a list change, and an existing one raises an entity update
        // carrying its id.
        if (isNew)
        {
            context.Notifications.AddListChange("Electrode", nameof(CreateOrUpdateElectrodeCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate("Electrode", electrode.Id, nameof(CreateOrUpdateElectrodeCommand));
        }

        // The id is returned so the caller learns any generated id.
        return EntityCommandResult.Ok(electrode.Id);
    }
}
