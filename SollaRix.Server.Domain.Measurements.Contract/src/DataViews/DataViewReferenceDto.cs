/*
 * Compact reference to a data view: its ID, type and name, all required at initialization.
 */
using System;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public record DataViewReferenceDto
{
    public required Guid Id { get; set; }

    public required DataViewTypeDto Type { get; set; }

    public required string Name { get; set; }
}
