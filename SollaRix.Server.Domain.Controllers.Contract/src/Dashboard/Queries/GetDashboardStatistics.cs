/*
 * Parameterless query whose answer is a DashboardStatisticsDto for the dashboard.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Queries;

public record GetDashboardStatistics : IQuery<DashboardStatisticsDto>;
