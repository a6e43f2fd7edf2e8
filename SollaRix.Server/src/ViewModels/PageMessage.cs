namespace SollaRix.Server.ViewModels;

public enum PageMessageType
{
    Info,
    Success,
    Error
}

/// <summary>
/// A message a page shows after a redirect (kept in TempData).
/// </summary>
public class PageMessage
{
    public PageMessageType Type { get; set; }
    public string Text { get; set; } = string.Empty;
}
