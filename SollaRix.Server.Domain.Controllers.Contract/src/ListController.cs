/*
 * Defines a paged, searchable list query over controller states, with ten items per page unless
 * changed. It gives each listed model's id and builds a GetController query from that id. It
 * accepts every query context and ignores multimeter patches.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Controllers.Contract.Dtos.Patches;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract;

[EntityInformation(Name = "Controller")]
public record ListController : IListQuery<RuntimeControllerStateDto>
{
    public string? SearchString { get; set; }

    public int CurrentPage { get; set; }

    public int PageSize { get; set; } = 10;

    public IQuery CreateSingleQuery(Guid id) => new GetController { ControllerId = id };

    public bool IsInterestedIn(IQueryContext context) => true;

    public Guid GetIdForModel(RuntimeControllerStateDto model) => model.Id;

    /// <summary>
    /// MultimeterPatchDto instances are rejected; every other patch type is accepted.
    /// </summary>
    public bool IsInterestedIn(IPatch patch)
    {
        if (patch is MultimeterPatchDto)
        {
            return false;
        }
        return true;
    }
}
