/*
 * Projects a CompatibleTestCellDto onto the integration test cell DTO, copying only its Id,
 * CellTag and MainType.
 */
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;

namespace SollaRix.Server.Domain.Integrations.Integration.Mapping;

public static class TestCellIntegrationExtensions
{
    public static IntegrationTestCellDto ToIntegrationDto(this CompatibleTestCellDto testCell)
    {
        return new IntegrationTestCellDto
        {
            Id = testCell.Id,
            CellTag = testCell.CellTag,
            MainType = testCell.MainType
        };
    }
}
