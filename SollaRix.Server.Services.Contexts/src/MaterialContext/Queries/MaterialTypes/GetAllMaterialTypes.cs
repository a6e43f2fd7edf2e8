/*
 * Answers paged queries for material types, sorted by name. A non-empty filter keeps types whose
 * name or short name contains it after both sides are lowercased; a null or empty filter pages
 * over all types.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

using System.Threading;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetAllMaterialTypes : IHandlePagedQuery<GetFilteredQuery, MaterialType>
{
    private readonly IReadModelReader<MaterialType> _reader;

    public GetAllMaterialTypes(IReadModelReader<MaterialType> reader) => _reader = reader;

    public async Task<PagedQueryResponse<MaterialType>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        // Checking first keeps a null filter from reaching query.Filter.ToLower().
        if (!string.IsNullOrEmpty(query.Filter))
            return await _reader.GetResponseAsync(query, item => item.Name, item => item.Name.ToLower().Contains(query.Filter.ToLower()) || item.ShortName.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);

        return await _reader.GetResponseAsync(query, item => item.Name, token).ConfigureAwait(false);
    }
}
