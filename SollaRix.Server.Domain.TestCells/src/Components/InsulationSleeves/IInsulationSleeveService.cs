/*
 * Lists and gets insulation sleeves as DTOs and handles their create-or-update and delete
 * commands, so one service covers every insulation sleeve request.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Components.InsulationSleeves;

public interface IInsulationSleeveService :
    IListQueryHandler<ListInsulationSleeveQuery, InsulationSleeveDto>,
    ISingleQueryHandler<GetInsulationSleeveQuery, InsulationSleeveDto>,
    ICommandHandler<DeleteInsulationSleeveCommand>,
    ICommandHandler<CreateOrUpdateInsulationSleeveCommand>;
