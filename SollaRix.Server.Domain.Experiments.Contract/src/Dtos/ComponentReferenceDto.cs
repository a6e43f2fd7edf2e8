namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

/// <summary>
/// Used to define a reference towards a specific component. Is used in conjunction with ScriptExecutionProgressDto.
/// </summary>
public record ComponentReferenceDto(Guid ComponentId, string Name);
