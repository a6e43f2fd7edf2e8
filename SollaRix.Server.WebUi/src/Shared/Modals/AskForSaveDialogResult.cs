namespace SollaRix.Server.WebUi.Shared.Modals;

/// <summary>
/// Represents the result of the askForSaveDialog.
/// </summary>
public record AskForSaveDialogResult<T>(T Value, bool Save, bool Cancelled);
