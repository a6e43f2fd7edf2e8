/*
 * Test cell composition held as dynamic fields; Fields starts empty, not null.
 */
using System.Linq.Expressions;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record TestCellComposition()
{
    public IDynamicField[] Fields { get; set; } = [];
}
