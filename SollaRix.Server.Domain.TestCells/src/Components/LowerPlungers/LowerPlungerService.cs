/*
 * Answers the list and single queries for lower plungers and runs their delete and
 * create-or-update commands, each inside the transaction carried by its context. The queries load
 * plungers from the plunger repository, attach the matching material from the material repository,
 * and record the material id as connected data on the result. The commands keep stored component
 * images in step with the plunger rows. They post a list-change or entity-update notification
 * after they change data.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.TestCells.Components.ComponentImages;
using SollaRix.Server.Domain.TestCells.Components.LowerPlungers.Extensions;
using SollaRix.Server.Domain.TestCells.Components.LowerPlungers.Models;
using SollaRix.Server.Domain.TestCells.Components.Materials;
using SollaRix.Server.Domain.TestCells.Components.Materials.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Extensions;


namespace SollaRix.Server.Domain.TestCells.Components.LowerPlungers;

public class LowerPlungerService : ILowerPlungerService
{
    private readonly ILowerPlungerRepository _lowerPlungerRepository;
    private readonly IComponentImageRepository _imageRepository;
    private readonly IMaterialRepository _materialRepository;

    public LowerPlungerService(
        ILowerPlungerRepository lowerPlungerRepository,
        IComponentImageRepository imageRepository,
        IMaterialRepository materialRepository)
    {
        _lowerPlungerRepository = lowerPlungerRepository;
        _imageRepository = imageRepository;
        _materialRepository = materialRepository;
    }

    /// <summary>
    /// Loads one page of plungers that match the search, then every material, and pairs each
    /// plunger with its material in memory. TotalCount counts all matches for the same search
    /// string, not just the items on this page.
    /// </summary>
    public async Task<ListResult<LowerPlungerDto>> HandleAsync(QueryContext<ListLowerPlungersQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        var lowerPlungers = await _lowerPlungerRepository.LoadAllPagedAsync(
                request.SearchString,
                request.CurrentPage,
                request.PageSize,
                transaction)
            .ConfigureAwait(false);

        var materials = await _materialRepository.LoadAllAsync(transaction).ConfigureAwait(false);
        var totalCount = await _lowerPlungerRepository.CountAllAsync(request.SearchString, transaction).ConfigureAwait(false);

        return new ListResult<LowerPlungerDto>
        {
            ResultItems = lowerPlungers
                .Select(i =>
                    i.ToDto(materials.FirstOrDefault(material => material.Id == i.MaterialId))
                        .ToListResultItem()
                        .WithConnected(nameof(LowerPlungerDto.Material), [i.MaterialId]))
                .ToArray(),
            TotalCount = totalCount
        };
    }

    public async Task<SingleResult<LowerPlungerDto>> HandleAsync(QueryContext<GetLowerPlungerQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        var lowerPlunger = await _lowerPlungerRepository.LoadAsync(request.LowerPlungerId, transaction)
            .ConfigureAwait(false);

        // An unknown id yields an empty result rather than a failure.
        if (lowerPlunger == null)
            return SingleResult<LowerPlungerDto>.Empty;

        Material? material = null;

        // The material lookup runs only when the plunger references a material.
        if (lowerPlunger.MaterialId != null)
            material = await _materialRepository.LoadAsync(lowerPlunger.MaterialId, transaction).ConfigureAwait(false);

        return lowerPlunger.ToDto(material)
            .ToSingleResult()
            .WithConnected(nameof(LowerPlungerDto.Material), [lowerPlunger.MaterialId]);
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteLowerPlungerCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        // The entities are loaded before the delete so that their image ids are still known when
        // the images are removed afterwards.
        var lowerPlungers =
            await _lowerPlungerRepository.LoadEntitiesByIdsAsync(request.LowerPlungerIds, transaction)
                .ConfigureAwait(false);

        await _lowerPlungerRepository.DeleteManyAsync(request.LowerPlungerIds, transaction).ConfigureAwait(false);

        await _imageRepository.DeleteManyImagesAsync(lowerPlungers.Select(item => item.ComponentImageId), transaction)
            .ConfigureAwait(false);

        // One list-change notification covers the whole batch, however many ids were given.
        context.Notifications.AddListChange(nameof(LowerPlunger), nameof(DeleteLowerPlungerCommand));

        return CommandResult.Ok();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateLowerPlungerCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        // A null result means this call creates a new plunger; otherwise the loaded row is
        // updated.
        var lowerPlunger = await _lowerPlungerRepository.LoadExistingOrDefaultAsync(request.LowerPlungerId,
            transaction).ConfigureAwait(false);

        var validationErrors = new List<ReasonMessage>();
        // Both checks add to validationErrors instead of returning early, so a request with both a
        // clashing name and a clashing part number reports both problems at once.
        await _lowerPlungerRepository.CheckFieldValueExistsAndNotNullAsync(nameof(LowerPlunger.Name),
                request.Name,
                request.LowerPlungerId,
                validationErrors,
                transaction)
            .ConfigureAwait(false);

        await _lowerPlungerRepository.CheckFieldValueExistsAsync(
                nameof(LowerPlunger.PartNumber),
                request.PartNumber!,
                request.LowerPlungerId,
                validationErrors,
                transaction)
            .ConfigureAwait(false);

        // Nothing is deleted or written until every check has passed.
        if (validationErrors.Any())
            return CommandResult.Fail(validationErrors.ToArray());

        // The previous image is removed on every save, and a new one is created below from
        // ImageBase64. An update therefore always replaces the image and never keeps the old one.
        await _imageRepository.DeleteImageAsync(lowerPlunger?.ComponentImageId, transaction).ConfigureAwait(false);
        var isCreating = lowerPlunger == null;
        // A null or Guid.Empty id gets a fresh Guid, while any other id is kept. A create request
        // that carries its own id therefore stores the plunger under that id.
        lowerPlunger ??= new LowerPlunger
        {
            Id = request.LowerPlungerId == null || request.LowerPlungerId == Guid.Empty
                ? Guid.NewGuid()
                : request.LowerPlungerId.Value
        };

        //Update fields
        lowerPlunger = lowerPlunger with
        {
            Name = request.Name.Trim(),
            PartNumber = request.PartNumber,
            Description = request.Description,
            ControlHeight = request.ControlHeight,
            MaterialId = request.MaterialId,
            ComponentImageId = await _imageRepository.CreateImageAsync(request.ImageBase64, transaction)
                .ConfigureAwait(false)
        };

        await _lowerPlungerRepository.CreateOrUpdateAsync(lowerPlunger, transaction);

        // A create changes which plungers exist, so it raises a list change. An update raises an
        // entity update for this plunger's id.
        if (isCreating)
            context.Notifications.AddListChange(nameof(LowerPlunger), nameof(CreateOrUpdateLowerPlungerCommand));
        else
            context.Notifications.AddEntityUpdate(nameof(LowerPlunger), lowerPlunger.Id,
                nameof(CreateOrUpdateLowerPlungerCommand));

        // Returning the id lets a caller that sent no id learn the one that was generated.
        return EntityCommandResult.Ok(lowerPlunger.Id);
    }
}
