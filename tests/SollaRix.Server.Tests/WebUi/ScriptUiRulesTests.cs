/*
 * Checks rules of the Blazor script UI. One test checks the Lua text generated for each limit
 * field against the unit the editor shows. The others render a dialog or page in PageRenderer or
 * ButtonRenderer, act through the renderer's Dispatcher by invoking callbacks, setting parameters
 * or pushing to an observable, and then read rendered texts, found components or ElButton states.
 * Server interfaces come from DispatchProxy classes whose Invoke answers every method alike:
 * throwing, returning null, a set script result or observable, or recording saved commands.
 * IJSRuntime implementations answer default values or an autosaved script, and LuaPageServices
 * builds the shared container for the script page tests.
 */
using System.Globalization;
using System.Reactive.Subjects;
using System.Reflection;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Domain.Scripts.ComposerContents.ComposerLuaGenerators;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.WebUi;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Certificates;
using SollaRix.Server.WebUi.Domains.Scripts.Composer;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits.LimitGroup.Limit;
using SollaRix.Server.WebUi.Domains.Scripts.Lua;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.Scripts;
using SollaRix.Server.WebUi.Shared.Services;
using SollaRix.Server.WebUi.Shared.StateStorages;
using SollaRix.Server.WebUi.Shared.Toasts;
using SollaRix.Server.WebUi.Utils;
using BlazorMonaco.Editor;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>Rules of the script UI: the composer's limits the server's Lua generation relies on, the import dialog's list, the Lua page's experiment and autosave; and the certificate upload's file check.</summary>
public class ScriptUiRulesTests
{
    /// <summary>
    /// Each field the limit editor offers is entered in the unit the editor shows; the generated Lua
    /// must compare against the same quantity in SI units, so a UI unit and the generator's scaling
    /// that drift apart give a wrong limit.
    /// </summary>
    [Fact]
    public void Every_limit_field_the_editor_offers_becomes_a_Lua_comparison_in_SI_units_of_the_unit_shown()
    {
        // Factor is the SI value of one shown unit: mA and mbar are thousandths, um millionths,
        // any other unit is taken as already SI.
        foreach (var field in LimitConstants.LimitInputFields)
        {
            var factor = field.Unit switch
            {
                "mA" or "mbar" => 1e-3,
                "um" => 1e-6,
                _ => 1.0
            };

            // Both operators are checked with the same value, 250.
            foreach (var (op, symbol) in new[] { (ComposerLimitOperator.GreaterThan, ">"), (ComposerLimitOperator.LessThan, "<") })
            {
                var lua = new ComposerLimit { FieldName = field.Name, Operator = op, Value = 250 }.ToLuaComparison();

                // The comparison must end in an operator and a number separated by spaces, so the
                // last two parts are read from the end.
                var parts = lua.Split(' ');
                Assert.Equal(symbol, parts[^2]);
                // For example, a field in mA gives 250 × 1e-3 = 0.25; the number is parsed with
                // the invariant culture and compared to 9 decimals.
                Assert.Equal(250 * factor, double.Parse(parts[^1], CultureInfo.InvariantCulture), 9);
            }
        }
    }

    [Fact]
    public async Task Import_dialog_lists_the_scripts_a_drop_added_before_a_rejected_file()
    {
        // NoServer throws on any call, so the dialog fails the test if it asks the server anything
        // while files are dropped.
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IToastService, ToastService>()
            .AddSingleton<IErrorService, ErrorService>()
            .AddSingleton(DispatchProxy.Create<IServerConnection, NoServer>())
            .AddSingleton<IJSRuntime, NoScript>()
            .BuildServiceProvider();
        using var renderer = new PageRenderer(services);
        var (id, dialog) = await renderer.RenderAsync(typeof(ImportScriptDialog));
        // The task ShowAsync returns is discarded; the call only has to start opening the dialog
        // on the dispatcher.
        await renderer.Dispatcher.InvokeAsync(() => { _ = ((ImportScriptDialog)dialog).ShowAsync(); });
        var dropZone = renderer.Find<HxInputFileDropZone>(id)!;

        // One drop brings a Lua file and a text file, so one script is accepted alongside one
        // rejection.
        await renderer.Dispatcher.InvokeAsync(() => dropZone.OnChange.InvokeAsync(new InputFileChangeEventArgs([new DroppedFile("pump.lua"), new DroppedFile("notes.txt")])));

        var texts = renderer.Texts(id);
        Assert.Contains(texts, t => t.Contains("not a valid script file"));
        // Exactly one text equals the Lua type's description, the single row that pump.lua added.
        Assert.Single(texts, t => t == ScriptTypeDto.Lua.ToDescriptionString());
    }

    [Fact]
    public async Task Certificate_upload_dialog_tells_of_a_certificate_file_over_one_megabyte()
    {
        var services = new ServiceCollection()
            .AddSingleton(DispatchProxy.Create<IErrorHandledServerConnection, NoServer>())
            .AddSingleton<IJSRuntime, NoScript>()
            .BuildServiceProvider();
        using var renderer = new PageRenderer(services);
        var (id, dialog) = await renderer.RenderAsync(typeof(CertificateUploadDialog));
        await renderer.Dispatcher.InvokeAsync(() => { _ = ((CertificateUploadDialog)dialog).ShowAsync(); });

        // 2 << 20 is 2,097,152 bytes, over one megabyte.
        await renderer.Dispatcher.InvokeAsync(() => renderer.Find<InputFile>(id)!.OnChange.InvokeAsync(new InputFileChangeEventArgs([new DroppedFile("server.crt", 2 << 20)])));

        Assert.Contains("Certificate file is too big", renderer.Texts(id));
    }

    [Fact]
    public async Task A_new_script_can_be_named_after_editing_a_built_in_script_with_the_same_dialog()
    {
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton(DispatchProxy.Create<IErrorHandledServerConnection, BuiltInScriptServer>())
            .AddSingleton(DispatchProxy.Create<IServerConnection, NoServer>())
            .AddSingleton<IJSRuntime, NoScript>()
            .BuildServiceProvider();
        using var renderer = new PageRenderer(services);
        var (id, dialog) = await renderer.RenderAsync(typeof(CreateOrUpdateScriptDialog));
        // Opening with an id loads the script from BuiltInScriptServer: built in, with executions.
        await renderer.Dispatcher.InvokeAsync(() => { _ = ((CreateOrUpdateScriptDialog)dialog).ShowAsync(Guid.NewGuid()); });

        // Opening the same dialog instance again without an id starts a new script, so the
        // built-in state must not carry over.
        await renderer.Dispatcher.InvokeAsync(() => { _ = ((CreateOrUpdateScriptDialog)dialog).ShowAsync(); });

        Assert.Equal(true, renderer.Find<HxInputText>(id)!.Enabled);
        // Both text inputs must be editable for the new script.
        Assert.Equal(true, renderer.Find<HxInputTextArea>(id)!.Enabled);
    }

    [Fact]
    public async Task The_composer_page_offers_Delete_outside_an_experiment_only_once_its_script_is_loaded()
    {
        // MissingScriptServer answers the script query as not found, so the page never has a
        // loaded script.
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IToastService, ToastService>()
            .AddSingleton<IErrorService, ErrorService>()
            .AddSingleton(DispatchProxy.Create<IErrorHandledServerConnection, MissingScriptServer>())
            .AddSingleton(DispatchProxy.Create<IServerConnection, NoServer>())
            .AddSingleton(DispatchProxy.Create<IMappedServerConnection, NoServer>())
            .AddSingleton(DispatchProxy.Create<IElNavigationService, NoNavigation>())
            .AddSingleton<IJSRuntime, NoScript>()
            .AddSingleton<ScriptLocalStorageService>()
            .AddSingleton<WebStateStorageFactory>()
            .AddSingleton<DownloadFileService>()
            .BuildServiceProvider();
        using var renderer = new ButtonRenderer(services);

        var (id, _) = await renderer.RenderAsync(typeof(ComposerScriptPage));

        // Without a loaded script, the Delete button is rendered but disabled.
        Assert.Equal(false, renderer.Buttons(id).Single(button => button.Text == "Delete").Enabled);
    }

    [Theory]
    [InlineData(typeof(LuaScriptPage))]
    [InlineData(typeof(ComposerScriptPage))]
    public async Task A_script_page_drops_its_experiment_when_the_same_page_moves_on_to_the_plain_script_route(Type pageType)
    {
        // A Subject lets the test push an experiment and later check whether the page still
        // observes it.
        var experiment = new Subject<Result<SubscriptionResult<ExperimentDto>>>();
        // The first query fails, so the first render has no script; the answer is swapped to a Lua
        // script after it.
        var services = LuaPageServices(() => Task.FromResult(Result.CustomFail<ScriptDto>("Script not found")), new NoScript(), experiment);
        using var renderer = new ButtonRenderer(services);
        var (id, page) = await renderer.RenderAsync(pageType);
        ((ScriptServer)(object)services.GetRequiredService<IErrorHandledServerConnection>()).Answer = () => Task.FromResult(Result.Ok(LuaScript));
        var scriptId = Guid.NewGuid();
        // Parameters with an experiment id stand for the script opened within an experiment.
        await renderer.Dispatcher.InvokeAsync(() => page.SetParametersAsync(ParameterView.FromDictionary(new Dictionary<string, object?> { ["ScriptId"] = scriptId, ["ExperimentId"] = Guid.NewGuid() })));
        // Pushing an experiment result makes the page show its experiment context.
        await renderer.Dispatcher.InvokeAsync(() => experiment.OnNext(Result.Ok(new SubscriptionResult<ExperimentDto>(new ExperimentDto()))));
        Assert.Contains("Experiment", renderer.Texts(id));

        // The same page instance gets the same script id with no experiment id.
        await renderer.Dispatcher.InvokeAsync(() => page.SetParametersAsync(ParameterView.FromDictionary(new Dictionary<string, object?> { ["ScriptId"] = scriptId, ["ExperimentId"] = null })));

        // No observers left means the page dropped its subscription to the experiment.
        Assert.False(experiment.HasObservers);
        Assert.Contains("Scripts", renderer.Texts(id));
    }

    [Fact]
    public async Task The_Lua_page_recovers_an_autosave_taken_while_its_script_was_still_loading()
    {
        // The query stays open until completed, so the page renders while its script is still
        // loading.
        var query = new TaskCompletionSource<Result<ScriptDto>>();
        using var renderer = new ButtonRenderer(LuaPageServices(() => query.Task, new AutosavedScript(), new Subject<Result<SubscriptionResult<ExperimentDto>>>()));
        // Rendering is not awaited, so the query can be completed while it runs.
        var rendering = renderer.RenderAsync(typeof(LuaScriptPage));

        query.SetResult(Result.Ok(LuaScript));
        var (id, page) = await rendering;
        // An empty event makes the page render again, as after any UI event.
        await renderer.Dispatcher.InvokeAsync(() => ((IHandleEvent)page).HandleEventAsync(EventCallbackWorkItem.Empty, null));

        // AutosavedScript answers the load with x = 2 and confirm with true; an enabled Save shows
        // the page took the autosave as an unsaved change.
        Assert.Equal(true, renderer.Buttons(id).Single(button => button.Text == "Save").Enabled);
    }

    [Fact]
    public async Task A_name_given_through_Edit_on_the_Lua_page_stays_when_the_page_saves_its_script()
    {
        // Task.Yield makes the script load finish asynchronously, after the first render.
        var services = LuaPageServices(async () => { await Task.Yield(); return Result.Ok(LuaScript); }, new NoScript(), new Subject<Result<SubscriptionResult<ExperimentDto>>>());
        using var renderer = new ButtonRenderer(services);
        var (id, _) = await renderer.RenderAsync(typeof(LuaScriptPage));
        ((ScriptServer)(object)services.GetRequiredService<IErrorHandledServerConnection>()).Answer = () => Task.FromResult(Result.Ok(LuaScript));

        // Edit is not awaited, since it ends only when the dialog closes.
        var editing = renderer.ClickAsync(id, "Edit");
        await renderer.Dispatcher.InvokeAsync(() => renderer.Find<HxInputText>(id)!.ValueChanged.InvokeAsync("Pulse 2"));
        // Enter submits the dialog with the new name.
        await renderer.Dispatcher.InvokeAsync(() => renderer.Find<ElDialog<CreateOrUpdateScriptCommand, CreateOrUpdateScriptDialog.CreateOrUpdateScriptOutput>>(id)!.HandleKeyPressAsync("Enter"));
        await editing;
        var editor = renderer.Find<StandaloneCodeEditor>(id)!;
        // Two content changes in the editor before the page saves.
        for (var change = 0; change < 2; change++)
            await renderer.Dispatcher.InvokeAsync(() => editor.OnDidChangeModelContent.InvokeAsync(new ModelContentChangedEvent()));
        await renderer.ClickAsync(id, "Save");

        var saved = ((SavingServer)(object)services.GetRequiredService<IServerConnection>()).Commands;
        // Both commands that reach SavingServer carry Pulse 2; the page's save must not go back to
        // the loaded name Pulse.
        Assert.Equal(["Pulse 2", "Pulse 2"], saved.Select(command => command.Name));
    }

    /// <summary>
    /// Each read builds a new script with a new id.
    /// </summary>
    private static ScriptDto LuaScript => new() { Id = Guid.NewGuid(), Name = "Pulse", Content = new LuaScriptContent("x = 1"), Target = new MasterDataScriptTarget() };

    private static ServiceProvider LuaPageServices(Func<Task<Result<ScriptDto>>> answer, IJSRuntime js, IObservable<Result<SubscriptionResult<ExperimentDto>>> experiment)
    {
        // DispatchProxy.Create returns the interface type, so setting Answer needs the cast
        // through object to ScriptServer.
        var server = DispatchProxy.Create<IErrorHandledServerConnection, ScriptServer>();
        ((ScriptServer)(object)server).Answer = answer;
        var mapped = DispatchProxy.Create<IMappedServerConnection, ExperimentServer>();
        ((ExperimentServer)(object)mapped).Experiment = experiment;
        return new ServiceCollection()
            .AddLogging()
            .AddSingleton<IErrorService, ErrorService>()
            .AddSingleton<IToastService, ToastService>()
            .AddSingleton(server)
            .AddSingleton(mapped)
            .AddSingleton(DispatchProxy.Create<IServerConnection, SavingServer>())
            .AddSingleton(DispatchProxy.Create<IElNavigationService, NoNavigation>())
            .AddSingleton<NavigationManager, Here>()
            .AddSingleton(js)
            .AddSingleton<ScriptLocalStorageService>()
            .AddSingleton<WebStateStorageFactory>()
            .AddSingleton<DownloadFileService>()
            .BuildServiceProvider();
    }

    /// <summary>Answers the script query when the test says so.</summary>
    public class ScriptServer : DispatchProxy
    {
        /// <summary>
        /// Tests may replace this after rendering to change later answers.
        /// </summary>
        public Func<Task<Result<ScriptDto>>> Answer = null!;

        /// <summary>
        /// Whatever method is called, the answer is Answer's result.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => Answer();
    }

    /// <summary>Streams the experiment the page subscribes to.</summary>
    public class ExperimentServer : DispatchProxy
    {
        public IObservable<Result<SubscriptionResult<ExperimentDto>>> Experiment = null!;

        /// <summary>
        /// Every call returns the same observable, so the page's subscription goes to the test's
        /// Subject.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => Experiment;
    }

    /// <summary>Takes every script the page or its dialogs save.</summary>
    public class SavingServer : DispatchProxy
    {
        public List<CreateOrUpdateScriptCommand> Commands { get; } = [];

        /// <summary>
        /// Every call is taken as a save whose first argument is the command; each answers success.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            Commands.Add((CreateOrUpdateScriptCommand)args![0]!);
            return Task.FromResult<ICommandResultDto>(new SuccessCommandResultDto());
        }
    }

    private class Here : NavigationManager
    {
        /// <summary>
        /// A fixed base and current URI so components that read the address can be rendered.
        /// </summary>
        public Here() => Initialize("http://localhost/", "http://localhost/");
    }

    /// <summary>The browser holds an autosaved Lua script, and the user takes it back.</summary>
    private class AutosavedScript : IJSRuntime
    {
        /// <summary>
        /// Loading the stored value answers a serialized Lua script x = 2, confirm answers true,
        /// and every other call answers the default value.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) => ValueTask.FromResult(identifier switch
        {
            "window.localStorageService.loadValueAsStringByKey" => (TValue)(object)((object)new LuaScriptContent("x = 2")).SerializeObjectWithApplicationOptions(),
            "confirm" => (TValue)(object)true,
            _ => default(TValue)!
        });

        /// <summary>
        /// The cancellable overload answers exactly as the other one.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) => InvokeAsync<TValue>(identifier, args);
    }

    /// <summary>Answers the script query as for a script that does not exist.</summary>
    public class MissingScriptServer : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => Task.FromResult(Result.CustomFail<ScriptDto>("Script not found"));
    }

    /// <summary>The page registers for navigation; nothing navigates here.</summary>
    public class NoNavigation : DispatchProxy
    {
        /// <summary>
        /// Every call, including registration for navigation, answers null.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => null;
    }

    /// <summary>Lists the page's buttons with the state they are shown in.</summary>
    private class ButtonRenderer(IServiceProvider services) : PageRenderer(services)
    {
        /// <summary>
        /// Collects ElButtons depth first, each component ahead of its descendants; only the first
        /// Count frames of the frame array belong to the component.
        /// </summary>
        public List<ElButton> Buttons(int id)
        {
            var frames = GetCurrentRenderTreeFrames(id);
            return frames.Array.Take(frames.Count).Where(frame => frame.FrameType == RenderTreeFrameType.Component)
                .SelectMany(frame => Buttons(frame.ComponentId).Prepend(frame.Component as ElButton)).OfType<ElButton>().ToList();
        }
    }

    /// <summary>Answers the script query with a built-in script that has run in an experiment.</summary>
    public class BuiltInScriptServer : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => Task.FromResult(Result.Ok(new ScriptDto
        {
            Name = "Formation",
            IsBuiltin = true,
            ExperimentScriptInfo = new ExperimentScriptInfoDto { HasExecutions = true },
            Content = new LuaScriptContent(),
            Target = new MasterDataScriptTarget()
        }));
    }

    /// <summary>
    /// Size is 3 bytes unless given; every file reads as x=1 whatever its name or size, and the
    /// size limit argument is ignored.
    /// </summary>
    private class DroppedFile(string name, long size = 3) : IBrowserFile
    {
        public string Name => name;
        public DateTimeOffset LastModified => DateTimeOffset.UnixEpoch;
        public long Size => size;
        public string ContentType => "";
        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => new MemoryStream("x=1"u8.ToArray());
    }

    /// <summary>The dialog asks the server nothing until Import is pressed.</summary>
    public class NoServer : DispatchProxy
    {
        /// <summary>
        /// The exception names the method that was called, so a failing test shows what the UI
        /// asked for.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => throw new NotSupportedException(targetMethod?.Name);
    }

    /// <summary>The browser's functions (dialog keys, focus, file input) have nothing to do here.</summary>
    private class NoScript : IJSRuntime
    {
        /// <summary>
        /// Every browser call answers the default value of its type.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) => ValueTask.FromResult(default(TValue)!);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) => ValueTask.FromResult(default(TValue)!);
    }
}
