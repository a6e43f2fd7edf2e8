/*
 * Renders one list item that shows an icon and a text for the state of a single validation check.
 * The states are processing, success (IsSuccess true), failure (IsSuccess false) and unknown
 * (IsSuccess null). BuildRenderTree, CalculateIcon and CalculateIconCss test the states in the
 * same order, with IsProcessing before IsSuccess, so the icon, its CSS and the text always
 * describe the same state. The failure icon and the failure colour class can be overridden through
 * parameters.
 */
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections;

public class InputValidationCheckIndicator : ComponentBase
{
    [Parameter]
    public bool IsProcessing { get; set; }
    [Parameter]
    public bool? IsSuccess { get; set; }
    [Parameter]
    public string SuccessText { get; set; } = string.Empty;
    [Parameter]
    public string FailureText { get; set; } = string.Empty;
    [Parameter]
    public string UnknownText { get; set; } = string.Empty;
    [Parameter]
    public string ProcessingText { get; set; } = string.Empty;
    [Parameter]
    public FontAwesomeIcon FailIcon { get; set; } = FontAwesomeIcon.TriangleExclamation.MakeSolid();
    [Parameter]
    public string FailCss { get; set; } = "text-danger";

    /// <summary>
    /// The sequence numbers 0 to 16 are fixed for each source position so that Blazor's diffing can
    /// match frames between renders. Each branch has its own numbers, so a new element needs new
    /// numbers rather than reused ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class");

        builder.OpenComponent<HxIcon>(2);
        builder.AddComponentParameter(3, "Icon", (IconBase)CalculateIcon(IsProcessing, IsSuccess));
        builder.AddComponentParameter(4, "CssClass", CalculateIconCss(IsProcessing, IsSuccess));
        builder.CloseComponent();

        if (IsProcessing)
        {
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class");
            // ProcessingText is chained through OrIfNullOrWhiteSpace with UnknownText and then
            // SuccessText. The other branches below chain their own text to SuccessText in the
            // same way.
            builder.AddContent(7, ProcessingText.OrIfNullOrWhiteSpace(UnknownText).OrIfNullOrWhiteSpace(SuccessText));
            builder.CloseElement();
        }
        else if (IsSuccess is true)
        {
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class");
            builder.AddContent(10, SuccessText);
            builder.CloseElement();
        }
        else if (IsSuccess is false)
        {
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class");
            builder.AddContent(13, FailureText.OrIfNullOrWhiteSpace(SuccessText));
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class");
            builder.AddContent(16, UnknownText.OrIfNullOrWhiteSpace(SuccessText));
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Processing wins even when IsSuccess has a value. For example, IsProcessing true with
    /// IsSuccess false gives CircleNotch, not FailIcon.
    /// </summary>
    private FontAwesomeIcon CalculateIcon(bool isProcessing, bool? isSuccess)
    {
        if (isProcessing)
        {
            return FontAwesomeIcon.CircleNotch;
        }
        if (isSuccess is true)
        {
            return FontAwesomeIcon.Check;
        }
        if (isSuccess is false)
        {
            return FailIcon;
        }
        return FontAwesomeIcon.CircleQuestion;
    }
    /// <summary>
    /// Every result starts with "me-1". With the default FailCss, the failure case yields "me-1
    /// text-danger".
    /// </summary>
    private string CalculateIconCss(bool isProcessing, bool? isSuccess)
    {
        if (isProcessing)
        {
            return "me-1 validation-check__icon--rotating";
        }
        if (isSuccess is true)
        {
            return "me-1 text-success";
        }
        if (isSuccess is false)
        {
            return "me-1 " + FailCss;
        }
        return "me-1 text-muted";
    }
}
