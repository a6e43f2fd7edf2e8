namespace SollaRix.Server.Domain.Measurements.Models;

/// <summary>
/// Сводная информация об эксперименте для сценариев
/// </summary>
public record ScriptExecutionExperimentReference(
    Guid ExperimentId,
    string ExperimentName,
    Guid ExperimentCellGroupId,
    string ExperimentCellGroupName);
