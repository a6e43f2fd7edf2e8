/*
 * Pairs an experiment and its group, each given by id and initial name.
 */
namespace SollaRix.Server.Domain.Scripts.Scripts.Dtos;

public record ExperimentScriptTargetDto(
    Guid ExperimentId,
    string InitialExperimentName,
    Guid ExperimentGroupId,
    string InitialExperimentGroupName);
