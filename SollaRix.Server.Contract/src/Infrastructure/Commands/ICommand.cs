namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Ein Befehl im Kontext des Systems
/// </summary>
public interface ICommand : ICommunicationObject
{
	/// <summary>
	/// Wird gesetzt, wenn der Befehl validiert wird.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	bool IsValidated
	{
		get; set;
	}

	/// <summary>
	/// Validation state is left out of JSON and only applies in process.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	IEnumerable<ValidationResult> ValidationResult
	{
		get; set;
	}

    /// <summary>
    /// SourceType and SourceId record who sent the command.
    /// </summary>
    string SourceType
    {
        get;
        set;
    }

    string SourceId
    {
        get;
        set;
    }
}
