/*
 * Extends the default component image repository with a create from base64 text that returns a
 * nullable id, plus single and batch deletion by nullable ids, each run within a shared
 * transaction.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Utils.Server.Database;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.Components.ComponentImages;

public interface IComponentImageRepository : IDefaultRepository<ComponentImage>
{
    Task<Guid?> CreateImageAsync(string imageBase64, SharedTransaction transaction);
    Task DeleteImageAsync(Guid? entityId, SharedTransaction transaction);
    Task DeleteManyImagesAsync(IEnumerable<Guid?> entityIds, SharedTransaction transaction);
}
