using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.TestCells;
using SollaRix.Server.Domain.TestCells.TestCells.Models;

namespace SollaRix.Server.Tests.Domain;

public class TestCellBuildFieldsTests
{
    /// <summary>
    /// Adding a cell to an experiment fills the fields of its build from the capabilities of its
    /// kind; every kind and variant a Pat button can report (or a cell without one) must be fillable.
    /// </summary>
    [Theory]
    [InlineData(null, 0)]
    [InlineData(PatCellTypeEnum.Pat, 0)]
    [InlineData(PatCellTypeEnum.Press, 0)]
    [InlineData(PatCellTypeEnum.Press, 1)]
    [InlineData(PatCellTypeEnum.Force, 0)]
    [InlineData(PatCellTypeEnum.Gas, 0)]
    [InlineData(PatCellTypeEnum.ECD, 0)]
    [InlineData(PatCellTypeEnum.QS, 0)]
    [InlineData(PatCellTypeEnum.Adapters, 0)]
    [InlineData(PatCellTypeEnum.Adapters, 3)]
    [InlineData(PatCellTypeEnum.Opto10kHz, 0)]
    [InlineData(PatCellTypeEnum.Pat, 9)]
    public void A_build_of_every_cell_kind_gets_its_name_field_first(PatCellTypeEnum? kind, int variant)
    {
        var cell = new TestCell("T-1")
        {
            MainType = TestCellMainType.Pat,
            PatButton = kind == null ? null : new PatButton((int)kind, variant)
        };
        var build = new CellBuild { TestCellId = Guid.NewGuid(), BuildNumber = 1 };

        TestCellFieldsHelper.FillCellBuildFields(cell, build, []);

        Assert.Equal("CellBuildName", build.Composition.Fields.First().Definition.Key);
        Assert.Equal(build.Composition.Fields.Length, build.Composition.Fields.Select(field => field.Definition.Key).Distinct().Count());
    }
}
