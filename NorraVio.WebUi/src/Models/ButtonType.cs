namespace NorraVio.WebUi.Models;

/// <summary>
/// How grave an ActionButton's action is: it gives the button's colour.
/// </summary>
public enum ButtonType
{
    Warning,
    Error
}
