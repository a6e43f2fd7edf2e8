namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits.LimitGroup.Limit;

/// <summary>
/// A field a limit condition can test, with the unit its value is entered in.
/// </summary>
public record LimitField(string Name, string Unit);
