/*
 * Lists and gets electrodes as DTOs and handles their create-or-update and delete commands, so one
 * service covers every electrode request.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Components.Electrodes;

public interface IElectrodeService :
    IListQueryHandler<ListElectrodesQuery, ElectrodeDto>,
    ISingleQueryHandler<GetElectrodeQuery, ElectrodeDto>,
    ICommandHandler<DeleteElectrodeCommand>,
    ICommandHandler<CreateOrUpdateElectrodeCommand>;
