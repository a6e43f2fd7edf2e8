/*
 * Lists and gets electrolytes as DTOs and handles their create-or-update and delete commands, so
 * one service covers every electrolyte request.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Components.Electrolytes;

public interface IElectrolyteService :
    IListQueryHandler<ListElectrolytesQuery, ElectrolyteDto>,
    ISingleQueryHandler<GetElectrolyteQuery, ElectrolyteDto>,
    ICommandHandler<DeleteElectrolyteCommand>,
    ICommandHandler<CreateOrUpdateElectrolyteCommand>;
