/*
 * Lists and gets materials as DTOs and handles their create-or-update and delete commands, so one
 * service covers every material request.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Components.Materials;

public interface IMaterialService :
    IListQueryHandler<ListMaterialsQuery, MaterialDto>,
    ISingleQueryHandler<GetMaterialQuery, MaterialDto>,
    ICommandHandler<DeleteMaterialCommand>,
    ICommandHandler<CreateOrUpdateMaterialCommand>;
