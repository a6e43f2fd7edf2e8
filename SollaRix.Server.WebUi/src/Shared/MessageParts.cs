using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared;

/// <summary>A text for a page's message box; its type gives the colour.</summary>
public record Message(string Text, MessageType Type)
{
	public bool IsSuccessful => Type == MessageType.Success;
}

public enum MessageType
{
	Info,
	Success,
	Error
}

/// <summary>An alert with the message text, coloured by its type; nothing while not visible.</summary>
public class MessageBox : ComponentBase
{
	[Parameter] public Message? Message { get; set; }
	[Parameter] public bool IsVisible { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (!IsVisible || Message is null)
			return;
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "alert alert-" + Message.Type switch
		{
			MessageType.Success => "success",
			MessageType.Error => "danger",
			_ => "info"
		});
		builder.AddContent(2, Message.Text);
		builder.CloseElement();
	}
}

/// <summary>A spinner with a text while an operation runs.</summary>
public class Processing : ComponentBase
{
	[Parameter] public string? Message { get; set; }
	[Parameter] public bool IsVisible { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (!IsVisible)
			return;
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "d-flex align-items-center gap-2 mb-2");
		builder.OpenComponent<HxSpinner>(2);
		builder.AddComponentParameter(3, "Size", SpinnerSize.Small);
		builder.CloseComponent();
		builder.AddContent(4, Message);
		builder.CloseElement();
	}
}

/// <summary>A titled box holding a message; the MessageWrapper renders the box's content.</summary>
public class ButtonBox : ComponentBase
{
	[Parameter] public string? Title { get; set; }
	[Parameter] public string? Width { get; set; }
	/// <summary>The box of this UI has no button of its own; pages put their buttons into the message.</summary>
	[Parameter] public bool ShowButton { get; set; }
	[Parameter] public RenderFragment<RenderFragment>? MessageWrapper { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "card m-3");
		builder.AddAttribute(2, "style", Width is null ? null : "width: " + Width);
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "card-body");
		builder.OpenElement(5, "h5");
		builder.AddAttribute(6, "class", "card-title");
		builder.AddContent(7, Title);
		builder.CloseElement();
		builder.AddContent(8, MessageWrapper?.Invoke(_ => { }));
		builder.CloseElement();
		builder.CloseElement();
	}
}

/// <summary>An outside link that opens in a new tab, showing its address unless LinkTemplate gives the text.</summary>
public class Href : ComponentBase
{
	[Parameter] public string? Link { get; set; }
	[Parameter] public RenderFragment? LinkTemplate { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "a");
		builder.AddAttribute(1, "href", Link);
		builder.AddAttribute(2, "target", "_blank");
		if (LinkTemplate is null)
			builder.AddContent(3, Link);
		else
			builder.AddContent(4, LinkTemplate);
		builder.CloseElement();
	}
}

/// <summary>A badge in a theme colour.</summary>
public class ElBadge : ComponentBase
{
	[Parameter] public ThemeColor? Color { get; set; }
	[Parameter] public string? CssClass { get; set; }
	[Parameter] public RenderFragment? ChildContent { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HxBadge>(0);
		builder.AddComponentParameter(1, "Color", Color);
		builder.AddComponentParameter(2, "CssClass", CssClass);
		builder.AddComponentParameter(3, "ChildContent", ChildContent);
		builder.CloseComponent();
	}
}
