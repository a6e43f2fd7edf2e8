/*
 * Stores component images as rows of the component_images table and returns each new image's id
 * for components to keep as ComponentImageId. The delete methods take nullable ids, so callers can
 * pass a component's image id whether or not it has one.
 */
using SollaRix.Server.Domain.TestCells.Components.ComponentImages;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

/// <summary>
/// Images of components, referenced by their ComponentImageId; an empty image stores nothing.
/// </summary>
public class ComponentImageRepository : BaseRepository<ComponentImage>, IComponentImageRepository, IMigrationProvider
{
    protected override string TableName => "component_images";

    public IList<Migration> Migrations =>
    [
        new Migration
        {
            Version = "2023-07-19-Init",
            Action = transaction => transaction.CreateTableIfNotExistsAsync(TableName)
        }
    ];

    public async Task<Guid?> CreateImageAsync(string imageBase64, SharedTransaction transaction)
    {
        // Null, empty or whitespace-only input creates no row and returns null, so the component
        // ends up with no image id.
        if (string.IsNullOrWhiteSpace(imageBase64))
        {
            return null;
        }

        var image = new ComponentImage { Id = Guid.NewGuid(), ImageBase64 = imageBase64 };
        await CreateAsync(image, transaction).ConfigureAwait(false);
        return image.Id;
    }

    public async Task DeleteImageAsync(Guid? entityId, SharedTransaction transaction)
    {
        await DeleteManyImagesAsync([entityId], transaction).ConfigureAwait(false);
    }

    public async Task DeleteManyImagesAsync(IEnumerable<Guid?> entityIds, SharedTransaction transaction)
    {
        // Null ids are dropped and duplicates removed, so for [a, null, a] only a is deleted; when
        // nothing is left, no query runs.
        var ids = entityIds.OfType<Guid>().Distinct().ToArray();
        if (ids.Length > 0)
        {
            await DeleteManyAsync(ids, transaction, ignoreCountOfItems: true).ConfigureAwait(false);
        }
    }
}
