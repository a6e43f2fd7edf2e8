/*
 * Lists and gets upper plungers as DTOs and handles their create-or-update and delete commands, so
 * one service covers every upper plunger request.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Components.UpperPlungers;

public interface IUpperPlungerService :
    IListQueryHandler<ListUpperPlungersQuery, UpperPlungerDto>,
    ISingleQueryHandler<GetUpperPlungerQuery, UpperPlungerDto>,
    ICommandHandler<DeleteUpperPlungerCommand>,
    ICommandHandler<CreateOrUpdateUpperPlungerCommand>;
