/*
 * Handles the electrolyte queries and commands: a paged list with a total count, fetching one by
 * id, deleting a batch, and creating or updating one. Each handler takes its request and
 * transaction from the context and passes that transaction to every repository call, so entity and
 * image changes share it. Electrolytes and their images live in two repositories, and each write
 * also replaces or removes the linked image. Commands that change data record a notification on
 * the context before returning success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.TestCells.Components.ComponentImages;
using SollaRix.Server.Domain.TestCells.Components.Electrolytes.Extensions;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server.Extensions;

namespace SollaRix.Server.Domain.TestCells.Components.Electrolytes;

public class ElectrolyteService : IElectrolyteService
{
    private readonly IElectrolyteRepository _electrolyteRepository;
    private readonly IComponentImageRepository _imageRepository;

    public ElectrolyteService(
        IElectrolyteRepository electrolyteRepository, 
        IComponentImageRepository imageRepository)
    {
        _electrolyteRepository = electrolyteRepository;
        _imageRepository = imageRepository;
    }

    public async Task<ListResult<ElectrolyteDto>> HandleAsync(QueryContext<ListElectrolytesQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        var electrolytes = await _electrolyteRepository.LoadAllPagedAsync(
            request.SearchString,
            request.CurrentPage,
            request.PageSize,
            transaction).ConfigureAwait(false);

        // Counted with the same search string but without paging, so TotalCount covers every match
        // while Items holds only the requested page.
        var count = await _electrolyteRepository.CountAllAsync(request.SearchString, transaction).ConfigureAwait(false);

        return new ListResult<ElectrolyteDto>
        {
            Items = electrolytes.Select(i => i.ToDto()).ToArray(),
            TotalCount = count
        };
    }

    public async Task<SingleResult<ElectrolyteDto>> HandleAsync(QueryContext<GetElectrolyteQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        var electrolyte = await _electrolyteRepository.LoadAsync(request.ElectrolyteId, transaction).ConfigureAwait(false);

        // A missing electrolyte leaves null here, which is returned through the implicit
        // conversion to the result type.
        return electrolyte?.ToDto();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteElectrolyteCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        // Loaded before the delete so that their image ids are still available for removing the
        // images afterwards.
        var electrolytes = await _electrolyteRepository.LoadEntitiesByIdsAsync(request.ElectrolyteIds, transaction).ConfigureAwait(false);

        await _electrolyteRepository.DeleteManyAsync(request.ElectrolyteIds, transaction, false).ConfigureAwait(false);
        await _imageRepository.DeleteManyImagesAsync(electrolytes.Select(item => item.ComponentImageId), transaction).ConfigureAwait(false);

        context.Notifications.AddListChange(nameof(Models.Electrolyte), nameof(DeleteElectrolyteCommand));
        return CommandResult.Ok();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateElectrolyteCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        var entity = await _electrolyteRepository.LoadExistingOrDefaultAsync(request.ElectrolyteId, transaction).ConfigureAwait(false);

        var reasons = new List<ReasonMessage>();

        // Both checks append to the same list, so every failed check is reported together and
        // nothing is written when any of them fails.
        await _electrolyteRepository.CheckFieldValueExistsAndNotNullAsync(nameof(Models.Electrolyte.Name), request.Name, request.ElectrolyteId, reasons, transaction).ConfigureAwait(false);
        await _electrolyteRepository.CheckFieldValueExistsAsync(nameof(Models.Electrolyte.PartNumber), request.PartNumber, request.ElectrolyteId, reasons, transaction).ConfigureAwait(false);

        if (reasons.Any())
        {
            return CommandResult.Fail(reasons.ToArray());
        }

        // Runs only after validation passes, so a rejected request keeps the old image; an
        // accepted update drops the old image and a fresh one is created below.
        await _imageRepository.DeleteImageAsync(entity?.ComponentImageId, transaction).ConfigureAwait(false);

        var isNew = entity == null;

        // A missing or empty id gets a new Guid, while a supplied id that matched no stored
        // electrolyte is kept as the new entity's key.
        entity ??= new Models.Electrolyte
        {
            Id = request.ElectrolyteId.HasValue && request.ElectrolyteId.Value != Guid.Empty
                ? request.ElectrolyteId.Value
                : Guid.NewGuid()
        };

        // The with expression builds a copy of the record with the new values; only Name is
        // trimmed, so " Li " is stored as "Li".
        var newEntity = entity with
        {
            Name = request.Name.Trim(),
            PartNumber = request.PartNumber,
            Description = request.Description,
            ComponentImageId = await _imageRepository.CreateImageAsync(request.ImageBase64, transaction).ConfigureAwait(false)
        };

        entity = newEntity;

        await _electrolyteRepository.CreateOrUpdateAsync(entity, transaction).ConfigureAwait(true);

        // A new electrolyte changes the list, so a list notification is raised; an edit raises an
        // update for that entity's id.
        if (isNew)
        {
            context.Notifications.AddListChange(nameof(Models.Electrolyte), nameof(CreateOrUpdateElectrolyteCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate(nameof(Models.Electrolyte), entity.Id, nameof(CreateOrUpdateElectrolyteCommand));
        }

        return EntityCommandResult.Ok(entity.Id);
    }
}
