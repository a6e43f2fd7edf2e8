namespace SollaRix.Server.Domain.Controller.Dashboard;

/// <summary>
/// Answers the dashboard queries; the handlers are the query handler interfaces it implements.
/// </summary>
public interface IDashboardService;
