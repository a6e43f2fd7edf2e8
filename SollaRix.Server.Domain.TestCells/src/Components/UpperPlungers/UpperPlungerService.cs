/*
 * Serves list, single-get, delete and create-or-update requests for upper plungers, all run inside
 * the transaction carried by the query or command context. Reads load plungers from the plunger
 * repository and attach each plunger's material, looked up in the material repository. Writes keep
 * component images in step with plungers: a delete removes the deleted plungers' images, and a
 * save replaces the stored image with one created from the request. A save runs the repository's
 * Name and PartNumber field checks before anything is written. It then raises a list-change or
 * entity-update notification, depending on whether the plunger already existed.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.TestCells.Components.ComponentImages;
using SollaRix.Server.Domain.TestCells.Components.Materials;
using SollaRix.Server.Domain.TestCells.Components.Materials.Models;
using SollaRix.Server.Domain.TestCells.Components.UpperPlungers.Extensions;
using SollaRix.Server.Domain.TestCells.Components.UpperPlungers.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Extensions;

namespace SollaRix.Server.Domain.TestCells.Components.UpperPlungers
{
    public class UpperPlungerService :
        IUpperPlungerService,
        IListQueryHandler<ListUpperPlungersQuery, UpperPlungerDto>,
        ISingleQueryHandler<GetUpperPlungerQuery, UpperPlungerDto>,
        ICommandHandler<DeleteUpperPlungerCommand>,
        ICommandHandler<CreateOrUpdateUpperPlungerCommand>
    {
        private readonly IUpperPlungerRepository _upperPlungerRepository;
        private readonly IComponentImageRepository _imageRepository;
        private readonly IMaterialRepository _materialRepository;

        public UpperPlungerService(
            IUpperPlungerRepository upperPlungerRepository,
            IComponentImageRepository imageRepository,
            IMaterialRepository materialRepository)
        {
            _upperPlungerRepository = upperPlungerRepository;
            _imageRepository = imageRepository;
            _materialRepository = materialRepository;
        }

        public async Task<ListResult<UpperPlungerDto>> HandleAsync(QueryContext<ListUpperPlungersQuery> context)
        {
            var request = context.Query;
            var transaction = context.Transaction;

            // The page and the total count use the same search string, so TotalCount counts every
            // match, not just the items on this page.
            var items = await _upperPlungerRepository.LoadAllPagedAsync(request.SearchString, request.CurrentPage, request.PageSize, transaction).ConfigureAwait(false);
            // Every material is loaded once and matched to plungers in memory. A plunger whose
            // MaterialId matches no material maps with a null Material.
            var materials = await _materialRepository.LoadAllAsync(transaction).ConfigureAwait(false);
            var count = await _upperPlungerRepository.CountAllAsync(request.SearchString, transaction).ConfigureAwait(false);
            // The connection records the plunger's own MaterialId, even when no material matched
            // it. The single-get handler records the loaded material's id instead.
            return new ListResult<UpperPlungerDto>() { ResultItems = items.Select(i =>
                i.ToDto(materials.FirstOrDefault(material => material.Id == i.MaterialId)).ToListResultItem().WithConnected("Material", [i.MaterialId])).ToArray(), TotalCount = count };
        }

        public async Task<SingleResult<UpperPlungerDto>> HandleAsync(QueryContext<GetUpperPlungerQuery> context)
        {
            var request = context.Query;
            var transaction = context.Transaction;

            var item = await _upperPlungerRepository.LoadAsync(request.UpperPlungerId, transaction).ConfigureAwait(false);
            // An unknown id gives an empty result, not a failure.
            if (item == null) return SingleResult<UpperPlungerDto>.Empty;

            Material? material = null;
            // The material lookup is skipped when the plunger has no material, which leaves the
            // DTO's Material null.
            if(item.MaterialId != null)
            {
                material = await _materialRepository.LoadAsync(item.MaterialId, transaction).ConfigureAwait(false);
            }
            return item.ToDto(material).ToSingleResult().WithConnected("Material", material?.Id);
        }

        public async Task<ICommandResult> HandleAsync(CommandContext<DeleteUpperPlungerCommand> context)
        {
            var request = context.Command;
            var transaction = context.Transaction;
            // The plungers are loaded before they are deleted, so their image ids can still be
            // read afterwards. Ids that load no plunger contribute no image id.
            var items = await _upperPlungerRepository.LoadEntitiesByIdsAsync(request.UpperPlungerIds, transaction).ConfigureAwait(false);
            await _upperPlungerRepository.DeleteManyAsync(request.UpperPlungerIds, transaction).ConfigureAwait(false);
            await _imageRepository.DeleteManyImagesAsync(items.Select(item => item.ComponentImageId), transaction).ConfigureAwait(false);
            context.Notifications.AddListChange("UpperPlunger", "DeleteUpperPlungerCommand");
            return CommandResult.Ok();
        }

        public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateUpperPlungerCommand> context)
        {
            var request = context.Command;
            var transaction = context.Transaction;

            var existing = await _upperPlungerRepository.LoadExistingOrDefaultAsync(request.UpperPlungerId, transaction).ConfigureAwait(false);

            var reasons = new List<ReasonMessage>();
            // Both checks add to the same reasons list, so problems with Name and PartNumber are
            // reported together in one failure.
            await _upperPlungerRepository.CheckFieldValueExistsAndNotNullAsync(nameof(UpperPlunger.Name), request.Name, request.UpperPlungerId, reasons, transaction).ConfigureAwait(false);
            await _upperPlungerRepository.CheckFieldValueExistsAsync(nameof(UpperPlunger.PartNumber), request.PartNumber, request.UpperPlungerId, reasons, transaction).ConfigureAwait(false);

            // Returning here, before any image is deleted or written, leaves the stored data
            // unchanged when a check reports anything.
            if (reasons.Any()) return CommandResult.Fail([.. reasons]);

            // On update, the old image is always deleted, even if the request carries the same
            // picture. For a new plunger, existing is null, so a null id is passed.
            await _imageRepository.DeleteImageAsync(existing?.ComponentImageId, transaction).ConfigureAwait(false);

            var isNew = existing == null;
            // A null or Guid.Empty id gets a fresh Guid. Any other id that loaded nothing creates
            // a plunger under that supplied id.
            existing ??= new UpperPlunger { Id = (request.UpperPlungerId == null || request.UpperPlungerId == Guid.Empty) ? Guid.NewGuid() : request.UpperPlungerId.Value };
            // The record copy is edited, and only the name is trimmed.
            var updated = existing with { };
            updated.Name = request.Name.Trim();
            updated.PartNumber = request.PartNumber;
            updated.Description = request.Description;
            updated.MaterialId = request.MaterialId;
            // A new image id is created from the request's base64 data every time, and it replaces
            // the image deleted above.
            updated.ComponentImageId = await _imageRepository.CreateImageAsync(request.ImageBase64, transaction).ConfigureAwait(false);
            existing = updated;
            await _upperPlungerRepository.CreateOrUpdateAsync(existing, transaction).ConfigureAwait(true);
            // A new plunger changes the list, while an existing one is announced as an update of
            // that single entity.
            if (isNew)
            {
                context.Notifications.AddListChange("UpperPlunger", "CreateOrUpdateUpperPlungerCommand");
            }
            else
            {
                context.Notifications.AddEntityUpdate("UpperPlunger", existing.Id, "CreateOrUpdateUpperPlungerCommand");
            }
            // The id is returned so the caller learns the id of a newly created plunger.
            return EntityCommandResult.Ok(existing.Id);
        }
    }
}
