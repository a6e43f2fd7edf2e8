/*
 * Handles material queries and commands by delegating to the material repository, passing each
 * context's optional shared transaction through so that reads and writes join the caller's
 * transaction. Listing returns one page of DTOs plus the total match count, and getting returns a
 * single DTO or null. Delete removes materials by id, and create-or-update validates the name,
 * then builds or updates the record, saves it and publishes a change notification.
 */
using Autofac;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.TestCells.Components.Electrodes;
using SollaRix.Server.Domain.TestCells.Components.Electrodes.Extensions;
using SollaRix.Server.Domain.TestCells.Components.Electrodes.Models;
using SollaRix.Server.Domain.TestCells.Components.Materials.Extensions;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.Components.Materials;
public class MaterialService : IMaterialService
{

    private readonly IMaterialRepository _materialRepository;

    public MaterialService(IMaterialRepository materialRepository)
    {
        _materialRepository = materialRepository;
    }

    public async Task<ListResult<MaterialDto>> HandleAsync(QueryContext<ListMaterialsQuery> context)
    {
        ListMaterialsQuery query = context.Query;
        SharedTransaction? transaction = context.Transaction;

        // Only the requested page is loaded, while the count below uses the same search string
        // without paging, so TotalCount covers every match: for example, 45 matches with page size
        // 20 give 20 items and a TotalCount of 45.
        var electrodes = await _materialRepository.LoadAllPagedAsync(query.SearchString, query.CurrentPage, query.PageSize, transaction).ConfigureAwait(false);
        var count = await _materialRepository.CountAllAsync(query.SearchString, transaction).ConfigureAwait(false);

        return new ListResult<MaterialDto>
        {
            Items = electrodes.Select(i => i.ToDto()).ToArray(),
            TotalCount = count,
        };
    }
    
    public async Task<SingleResult<MaterialDto>> HandleAsync(QueryContext<GetMaterialQuery> context)
    {
        GetMaterialQuery query = context.Query;
        SharedTransaction? transaction = context.Transaction;

        var electrode = await _materialRepository.LoadAsync(query.MaterialId, transaction).ConfigureAwait(false);
        // The null-conditional call turns an unknown id into a null result instead of a DTO.
        return electrode?.ToDto();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteMaterialCommand> context)
    {
        DeleteMaterialCommand command = context.Command;
        SharedTransaction? transaction = context.Transaction;

        await _materialRepository.DeleteManyAsync(command.MaterialIds, transaction).ConfigureAwait(false);

        // Deletion is reported as a change to the material list rather than as per-entity updates.
        context.Notifications.AddListChange("Material", nameof(DeleteMaterialCommand));

        return CommandResult.Ok();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateMaterialCommand> context)
    {
        CreateOrUpdateMaterialCommand command = context.Command;
        SharedTransaction? transaction = context.Transaction;


        var existingEntity = await _materialRepository.LoadExistingOrDefaultAsync(command.MaterialId, transaction).ConfigureAwait(false);

        List<ReasonMessage> reasons = new();

        // The check appends any problems to reasons rather than throwing, so the early return that
        // follows stops the command before anything is written.
        await _materialRepository.CheckFieldValueExistsAndNotNullAsync(nameof(command.Name), command.Name, command.MaterialId, reasons, transaction).ConfigureAwait(false);

        if (reasons.Any()) return CommandResult.Fail(reasons.ToArray());

        // This must be taken before the null-coalescing assignment, because after it
        // existingEntity is never null.
        bool isNew = existingEntity == null;
        // A missing or empty supplied id gets a fresh Guid, while any other supplied id is kept,
        // so a new record can be created under the caller's own id.
        existingEntity ??= new Models.Material { Id = command.MaterialId == null || command.MaterialId == Guid.Empty ? Guid.NewGuid() : command.MaterialId.Value };

        //Update

        existingEntity = existingEntity with
        {
            Name = command.Name.Trim(),
            Description = command.Description,
        };

        await _materialRepository.CreateOrUpdateAsync(existingEntity, transaction).ConfigureAwait(true);

        // New records are announced as a list change, and existing ones as an update of that
        // single entity by its id.
        if (isNew)
        {
            context.Notifications.AddListChange("Material", nameof(CreateOrUpdateMaterialCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate("Material", existingEntity.Id, nameof(CreateOrUpdateMaterialCommand));
        }

        return EntityCommandResult.Ok(existingEntity.Id);
    }
}
