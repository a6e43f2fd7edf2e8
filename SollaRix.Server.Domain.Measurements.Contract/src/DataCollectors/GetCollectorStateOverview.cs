/*
 * Query value that asks for one CollectorStateOverviewDto, either by subscription or as a
 * controller request, with IncludeMetrics as its only parameter.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.Actors;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

[EntityInformation(Name = "DataCollector")]
public record struct GetCollectorStateOverview(
    bool IncludeMetrics)
    : ISubscribableSingleQuery<CollectorStateOverviewDto>, IControllerRequestFor<CollectorStateOverviewDto>;
