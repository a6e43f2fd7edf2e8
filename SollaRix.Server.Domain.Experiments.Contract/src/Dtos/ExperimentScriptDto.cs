/*
 * Describes a script attached to an experiment. The parameterless constructor fills the two text
 * properties with empty strings, and the protected copy constructor is what record `with`
 * expressions call to duplicate an instance.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record ExperimentScriptDto
{
	public string ScriptName { get; init; }

	public ScriptTypeDto ScriptType { get; init; }
	
	[Key]
	public Guid Id { get; init; }
	
	public string ScriptDescription { get; init; }

	/// <summary>
	/// Required, so every object initializer that uses the parameterless constructor must set it;
	/// the copy constructor meets this through SetsRequiredMembers.
	/// </summary>
	public required ExperimentScriptTarget ScriptTarget { get; set; }
	
	public bool HasExecutions { get; set; }

	[SetsRequiredMembers]
	protected ExperimentScriptDto(ExperimentScriptDto original)
	{
		ScriptName = original.ScriptName;
		ScriptType = original.ScriptType;
		Id = original.Id;
		ScriptDescription = original.ScriptDescription;
		ScriptTarget = original.ScriptTarget;
		HasExecutions = original.HasExecutions;
	}

	public ExperimentScriptDto()
	{
		ScriptName = string.Empty;
		ScriptDescription = string.Empty;
	}
}
