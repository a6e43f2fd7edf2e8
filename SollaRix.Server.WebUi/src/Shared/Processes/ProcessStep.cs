/*
 * Pairs a required title and numeric id with a step view model, letting steps with different model
 * types share the non-generic base type.
 */
namespace SollaRix.Server.WebUi.Shared.Processes;

public abstract record ProcessStep
{
    public required string Title { get; set; }
    public required int Id { get; set; }

    public abstract Domains.Controllers.CreateConnections.BaseStepViewModel GetModel();
}

public record ProcessStep<T> : ProcessStep where T : Domains.Controllers.CreateConnections.BaseStepViewModel
{
    public required T Model { get; set; }

    /// <summary>
    /// Returns the typed Model, upcast to the shared base view model type.
    /// </summary>
    public override Domains.Controllers.CreateConnections.BaseStepViewModel GetModel()
    {
        return Model;
    }
}
