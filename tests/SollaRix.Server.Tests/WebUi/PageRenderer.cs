/*
 * Drives Blazor components in tests without a browser: a Renderer whose dispatcher runs all
 * rendering and events, whose display updates are dropped and whose render exceptions are rethrown
 * into the test. RenderAsync mounts a component as a root and returns its id. Find, Texts and
 * ClickAsync then read that id's current render tree frames. Walk flattens text and markup frames,
 * descending into child components, and tags each text with the handler id of the nearest
 * enclosing button that has an onclick attribute. ClickAsync dispatches a mouse event to that
 * handler id.
 */
using System.Runtime.ExceptionServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>Renders a page and clicks its buttons through the renderer's event handlers, as the browser does.</summary>
internal class PageRenderer : Renderer
{
    public PageRenderer(IServiceProvider services) : base(services, NullLoggerFactory.Instance)
    {
        // Element references reach the browser's functions (focus) through the page's script runtime.
        if (services.GetService<IJSRuntime>() is { } js)
            ElementReferenceContext = new WebElementReferenceContext(js);
    }

    /// <summary>
    /// One default dispatcher serialises render and event work, so every call that touches a
    /// component goes through InvokeAsync on it.
    /// </summary>
    public override Dispatcher Dispatcher { get; } = Dispatcher.CreateDefault();

    public Task<(int Id, IComponent Page)> RenderAsync(Type page) => Dispatcher.InvokeAsync(async () =>
    {
        var component = InstantiateComponent(page);
        var id = AssignRootComponentId(component);
        await RenderRootComponentAsync(id);
        return (id, component);
    });

    /// <summary>The first component of type T below the given one, depth first.</summary>
    public T? Find<T>(int id) where T : class
    {
        var frames = GetCurrentRenderTreeFrames(id);
        // The frame array can be longer than the tree, so only the first Count entries are read. A
        // child component that is not a T is searched through its own frames before the next
        // sibling, which makes the search depth first.
        foreach (var frame in frames.Array.Take(frames.Count).Where(f => f.FrameType == RenderTreeFrameType.Component))
            if ((frame.Component as T ?? Find<T>(frame.ComponentId)) is { } found)
                return found;
        return null;
    }

    public Task ClickAsync(int id, string text) => Dispatcher.InvokeAsync(() =>
        DispatchEventAsync(Walk(id).First(t => t.Text.Contains(text) && t.Click != 0).Click, null, new MouseEventArgs()));

    /// <summary>The texts the page shows, in order.</summary>
    public List<string> Texts(int id) => Walk(id).Select(t => t.Text).ToList();

    /// <summary>Each text of the component and its children, with the click handler of the button it sits in.</summary>
    private List<(string Text, ulong Click)> Walk(int id, ulong click = 0)
    {
        var texts = new List<(string Text, ulong Click)>();
        var frames = GetCurrentRenderTreeFrames(id);
        // Each open button is kept with the index just past its subtree, because
        // ElementSubtreeLength counts the element frame itself. It is also kept with the handler
        // that its texts get.
        var buttons = new Stack<(int End, ulong Click)>();
        for (var i = 0; i < frames.Count; i++)
        {
            // Buttons whose subtree has ended are closed before the frame is read, so a text after
            // a button gets the outer handler again.
            while (buttons.Count > 0 && i >= buttons.Peek().End)
                buttons.Pop();
            var current = buttons.Count > 0 ? buttons.Peek().Click : click;
            var frame = frames.Array[i];
            if (frame.FrameType == RenderTreeFrameType.Element && frame.ElementName == "button")
            {
                // Attribute frames directly follow their element frame. A button without onclick
                // yields the default frame, whose handler id is 0, so it inherits the enclosing
                // handler.
                var onclick = frames.Array.Skip(i + 1).TakeWhile(a => a.FrameType == RenderTreeFrameType.Attribute)
                    .FirstOrDefault(a => a.AttributeName == "onclick").AttributeEventHandlerId;
                buttons.Push((i + frame.ElementSubtreeLength, onclick != 0 ? onclick : current));
            }
            else if (frame.FrameType == RenderTreeFrameType.Component)
                texts.AddRange(Walk(frame.ComponentId, current));
            else if (frame.FrameType == RenderTreeFrameType.Text)
                texts.Add((frame.TextContent, current));
            else if (frame.FrameType == RenderTreeFrameType.Markup)
                texts.Add((frame.MarkupContent, current));
        }
        return texts;
    }

    /// <summary>
    /// Rethrowing with the captured stack trace makes an exception from a component fail the test
    /// instead of being swallowed by the renderer.
    /// </summary>
    protected override void HandleException(Exception exception) => ExceptionDispatchInfo.Capture(exception).Throw();

    /// <summary>
    /// Nothing is displayed; tests read the render tree frames instead.
    /// </summary>
    protected override Task UpdateDisplayAsync(in RenderBatch renderBatch) => Task.CompletedTask;
}
