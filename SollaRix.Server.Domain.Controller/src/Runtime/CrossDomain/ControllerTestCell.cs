/*
 * Identifies a test cell by id, tag, type and build name, all fixed once initialized.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using System;

namespace SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

public record ControllerTestCell
{
    public required string BuildName { get; init; }
    /// <summary>
    /// Required yet nullable, so it must be assigned explicitly, null included, and unlike the rest
    /// it can change later.
    /// </summary>
    public required int? BuildNumber { get; set; }
    public required Guid TestCellId { get; init; }
    public required string CellTag { get; init; }
    public required TestCellPatCellType TestCellType { get; init; }
}
