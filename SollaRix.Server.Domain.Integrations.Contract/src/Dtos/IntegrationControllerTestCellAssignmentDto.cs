/*
 * Immutable record identifying one test cell by Id and tag; every property is required and must be
 * set at creation.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;

public record IntegrationControllerTestCellAssignmentDto : IServerDto
{
    public required Guid Id { get; init; }
    public required string CellTag { get; init; }
    public required bool HasPatButton { get; init; }
    
}
