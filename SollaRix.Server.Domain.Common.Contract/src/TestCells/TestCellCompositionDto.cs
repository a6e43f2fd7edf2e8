/*
 * Holds a test cell's composition as dynamic fields; the array starts empty, not null.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;

namespace SollaRix.Server.Domain.Common.Contract.TestCells;

public record TestCellCompositionDto
{
    public IDynamicField[] Fields { get; set; } = [];
}
