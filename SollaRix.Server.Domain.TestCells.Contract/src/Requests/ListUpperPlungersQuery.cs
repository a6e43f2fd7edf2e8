/*
 * Paged, searchable list query for upper plungers that turns an id into a GetUpperPlungerQuery and
 * accepts every context and patch.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation( Name = "UpperPlunger" )]
public record ListUpperPlungersQuery : IListQuery<UpperPlungerDto>
{
    public string SearchString { get; set; } = "";

    public int CurrentPage { get; set; } = 0;

    public int PageSize { get; set; } = 20;

    /// <summary>
    /// Fetches one plunger by id, using the id that GetIdForModel reads from a listed item.
    /// </summary>
    public IQuery CreateSingleQuery( Guid id )
    {
        return new GetUpperPlungerQuery { UpperPlungerId = id };
    }

    public bool IsInterestedIn( IQueryContext context )
    {
        return true;
    }

    public Guid GetIdForModel( UpperPlungerDto model )
    {
        return model.Id;
    }

    public bool IsInterestedIn( IPatch patch )
    {
        return true;
    }
}
