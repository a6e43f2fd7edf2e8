namespace SollaRix.Server.Domain.Integrations.Integration;

// The integration services are reached through the commands and queries they handle
// (IntegrationModule registers them with all their interfaces); these name each service.

public interface IExperimentIntegrationService;

public interface IScriptIntegrationService;

public interface IScriptExecutionIntegrationService;

public interface IBackgroundJobIntegrationService;

public interface IExportIntegrationService;
