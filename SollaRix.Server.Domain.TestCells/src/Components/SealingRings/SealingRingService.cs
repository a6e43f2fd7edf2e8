/*
 * Handles sealing-ring queries and commands, keeping each ring's component image in step through a
 * second repository. Each handler passes the context's transaction to every repository call it
 * makes. Queries map stored models to DTOs. Delete removes rings and then their images.
 * Create-or-update validates fields, replaces the image and saves the ring. Commands record list
 * or entity change notifications on the context.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.TestCells.Components.ComponentImages;
using SollaRix.Server.Domain.TestCells.Components.SealingRings.Extensions;
using SollaRix.Server.Domain.TestCells.Components.SealingRings.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server.Extensions;

namespace SollaRix.Server.Domain.TestCells.Components.SealingRings;

public class SealingRingService(
    ISealingRingRepository sealingRingRepository,
    IComponentImageRepository imageRepository)
    : ISealingRingService
{
    private readonly ISealingRingRepository _sealingRingRepository = sealingRingRepository;
    private readonly IComponentImageRepository _imageRepository = imageRepository;

    public async Task<ListResult<SealingRingDto>> HandleAsync(QueryContext<ListSealingRingsQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        // The page and the total count use the same search string, so TotalCount covers all
        // matches while Items holds only the requested page.
        var sealingRings = await _sealingRingRepository.LoadAllPagedAsync(request.SearchString,
            request.CurrentPage, request.PageSize, transaction).ConfigureAwait(false);
        var totalCount = await _sealingRingRepository.CountAllAsync(request.SearchString, transaction)
            .ConfigureAwait(false);
        return new ListResult<SealingRingDto>
        {
            Items = sealingRings.Select(i => i.ToDto()).ToArray(),
            TotalCount = totalCount,
        };
    }

    public async Task<SingleResult<SealingRingDto?>> HandleAsync(QueryContext<GetSealingRingQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        var sealingRing =
            await _sealingRingRepository.LoadAsync(request.SealingRingId, transaction).ConfigureAwait(false);

        // When no ring is loaded for the id, the result carries a null DTO rather than a failure.
        return sealingRing?.ToDto();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteSealingRingCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        // Rings are loaded before the delete so their image ids are still available for the image
        // cleanup below.
        var sealingRings = await _sealingRingRepository.LoadEntitiesByIdsAsync(request.SealingRingIds, transaction)
            .ConfigureAwait(false);
        await _sealingRingRepository.DeleteManyAsync(request.SealingRingIds, transaction).ConfigureAwait(false);

        await _imageRepository.DeleteManyImagesAsync(sealingRings.Select(item => item.ComponentImageId), transaction)
            .ConfigureAwait(false);

        context.Notifications.AddListChange(nameof(Models.SealingRing), nameof(DeleteSealingRingCommand));
        return CommandResult.Ok();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateSealingRingCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        var existingSealingRing = await _sealingRingRepository
            .LoadExistingOrDefaultAsync(request.SealingRingId, transaction)
            .ConfigureAwait(false);

        // Both field checks add their errors to this list instead of stopping early, so all
        // failures are returned together.
        var validationErrors = new List<ReasonMessage>();

        // Name is checked for presence as well as existence, while PartNumber only gets the
        // existence check. Each check receives the request's own ring id.
        await _sealingRingRepository.CheckFieldValueExistsAndNotNullAsync(nameof(SealingRing.Name), request.Name,
                request.SealingRingId, validationErrors, transaction)
            .ConfigureAwait(false);
        await _sealingRingRepository.CheckFieldValueExistsAsync(nameof(SealingRing.PartNumber), request.PartNumber,
                request.SealingRingId, validationErrors, transaction)
            .ConfigureAwait(false);

        // Nothing has been written yet, so a failed validation leaves the stored ring and its
        // image unchanged.
        if (validationErrors.Any())
        {
            return CommandResult.Fail(validationErrors.ToArray());
        }

        // The previous image is removed on every update; for a new ring the id passed is null.
        await _imageRepository.DeleteImageAsync(existingSealingRing?.ComponentImageId, transaction)
            .ConfigureAwait(false);
        bool isNew = existingSealingRing == null;
        // Example: a null or Guid.Empty id gets a fresh Guid, while a non-empty id with no stored
        // ring is kept as given.
        existingSealingRing ??= new SealingRing
        {
            Id = request.SealingRingId is not null && request.SealingRingId != Guid.Empty
                ? (Guid)request.SealingRingId
                : Guid.NewGuid()
        };
        // Only the name is trimmed, so " O-12 " is saved as "O-12" while the part number and
        // description are stored as sent.
        var newSealingRing = existingSealingRing with
        {
            Name = request.Name.Trim(),
            PartNumber = request.PartNumber,
            Description = request.Description,
        };
        // The image created from the request's Base64 data replaces the old image id on the copied
        // record.
        newSealingRing.ComponentImageId = await _imageRepository.CreateImageAsync(request.ImageBase64, transaction)
            .ConfigureAwait(false);
        existingSealingRing = newSealingRing;

        await _sealingRingRepository.CreateOrUpdateAsync(existingSealingRing, transaction).ConfigureAwait(true);

        // New rings raise a list change, and existing rings raise an update for just their id.
        if (isNew)
        {
            context.Notifications.AddListChange(nameof(Models.SealingRing), nameof(CreateOrUpdateSealingRingCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate(nameof(Models.SealingRing), existingSealingRing.Id,
                nameof(CreateOrUpdateSealingRingCommand));
        }

        return EntityCommandResult.Ok(existingSealingRing.Id);
    }
}
