/*
 * Record pairing one test cell id with the dynamic fields shown for that cell.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;


namespace SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;


public record DashboardComposition
{
    public required Guid TestCellId { get; init; }
    public required IDynamicField[] Fields { get; init; } = [];
}
