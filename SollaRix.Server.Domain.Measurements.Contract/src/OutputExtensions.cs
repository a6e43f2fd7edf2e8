/*
 * Converts an output field into a chart database field by copying its name and unit.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.Domain.Measurements.Contract;

public static class OutputExtensions
{
    #region Methods

    public static ChartSeriesDatabaseFieldDto ToField(this OutputFieldDto dto) => new() { Name = dto.Name, Unit = dto.Unit };

    #endregion
}
