namespace SollaRix.Server.Domain.Common.Contract.TestCells;

/// <summary>
/// Main kind of a test cell; Pat cells carry a button naming their hardware.
/// </summary>
public enum TestCellMainType
{
    None,
    Pat,
}

/// <summary>
/// Hardware type of a cell as derived from its Pat button; the lowest value leads a cell group.
/// Values past the named ones are further hardware variants.
/// </summary>
public enum TestCellPatCellType
{
    Standard,
    Liftoff,
    Other,
}

/// <summary>
/// Kind of hardware a Pat button reports in <see cref="PatButton.CellType"/>.
/// </summary>
public enum PatCellTypeEnum
{
    Pat,
    Press,
    Force,
    Gas,
    ECD,
    QS,
    Adapters,
    Opto10kHz,
}

/// <summary>
/// A test cell that may carry a Pat button.
/// </summary>
public interface IWithPatButton
{
    TestCellMainType MainType { get; }

    PatButton? PatButton { get; }
}
