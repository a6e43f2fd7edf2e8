namespace SollaRix.Server.Domain.Measurements.Charts;

/// <summary>
/// The chart commands of data views (DataViewChartService); reached through the commands it
/// handles.
/// </summary>
public interface IDataViewChartService;
