using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;

public record IntegrationTestCellDto : IServerDto
{
    public Guid Id { get; init; }
    public string CellTag { get; init; } = string.Empty;
    public TestCellMainType MainType { get; init; }
}
