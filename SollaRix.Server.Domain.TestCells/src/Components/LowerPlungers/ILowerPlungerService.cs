/*
 * Lists and gets lower plungers as DTOs and handles their create-or-update and delete commands, so
 * one service covers every lower plunger request.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Components.LowerPlungers;

public interface ILowerPlungerService :
    IListQueryHandler<ListLowerPlungersQuery, LowerPlungerDto>,
    ISingleQueryHandler<GetLowerPlungerQuery, LowerPlungerDto>,
    ICommandHandler<DeleteLowerPlungerCommand>,
    ICommandHandler<CreateOrUpdateLowerPlungerCommand>;
