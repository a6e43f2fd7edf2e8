/*
 * Wraps exactly one required cell assignment, so no instance can exist without Assigned being set.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;

public record IntegrationControllerTestCellDto : IServerDto
{
    public required IntegrationControllerTestCellAssignmentDto Assigned { get; init; }
}
