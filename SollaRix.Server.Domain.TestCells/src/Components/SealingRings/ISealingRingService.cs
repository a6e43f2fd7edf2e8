/*
 * Lists and gets sealing rings as DTOs and handles their create-or-update and delete commands, so
 * one service covers every sealing ring request.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Components.SealingRings;

public interface ISealingRingService :
    IListQueryHandler<ListSealingRingsQuery, SealingRingDto>,
    ISingleQueryHandler<GetSealingRingQuery, SealingRingDto>,
    ICommandHandler<DeleteSealingRingCommand>,
    ICommandHandler<CreateOrUpdateSealingRingCommand>;
