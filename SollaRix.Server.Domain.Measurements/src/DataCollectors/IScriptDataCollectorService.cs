using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

/// <summary>
/// Answers how fast the data collector takes in data.
/// </summary>
public interface IScriptDataCollectorService : ISingleQueryHandler<GetDataCollectorState, DataCollectorState>;
