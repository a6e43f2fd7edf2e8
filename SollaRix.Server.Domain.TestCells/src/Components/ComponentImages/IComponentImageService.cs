/*
 * Answers the two queries for a component image: one returns it as a DTO, the other as a file
 * result.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Components.ComponentImages;

public interface IComponentImageService :
    ISingleQueryHandler<GetComponentImageQuery, ComponentImageDto>,
    ISingleQueryHandler<GetComponentImageFileQuery, FileQueryResult>;
