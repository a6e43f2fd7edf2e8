using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

/// <summary>
/// Creates a test cell when TestCellId is null or unknown; MainType counts only then.
/// </summary>
[EntityInformation(Name = "TestCell")]
public class CreateOrUpdateTestCellCommand : BaseCommand
{
    public Guid? TestCellId { get; set; }

    public string CellTag { get; set; } = string.Empty;

    public TestCellMainType MainType { get; set; }
}

[EntityInformation(Name = "TestCell")]
public class DeleteTestCellCommand : BaseCommand
{
    public Guid[] TestCellIds { get; set; } = [];
}

/// <summary>
/// Ends the current build of each cell.
/// </summary>
[EntityInformation(Name = "TestCell")]
public class DisassembleTestCellCommand : BaseCommand
{
    public Guid[] TestCellIds { get; set; } = [];
}
