/*
 * Backs a chart demo page that sends hand-built time/voltage data to the browser chart through JS
 * interop. The chart settings and data view describe one series, V12 over t, read from Output.txt
 * for a single slot, and the seed source supplies four record lines. Each click handler first
 * creates a working copy of the seed if none exists yet. It then appends one generated line
 * through AddNext, passing a transform that decides the line's kind, and posts the whole working
 * copy to window.sciChartManager.addStaticData. Because all handlers share that copy, lines
 * accumulate across clicks until the page is recreated.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

public partial class DemoPageElChartStaticDemoDataEvents
{
    /// <summary>
    /// One series plotting V12 (volts) against t (seconds), with initial visible ranges of 0–12 V
    /// and 0–10 s. Its SourceSlotId and SourceFileName repeat the slot id in _dataView and the file
    /// name in _staticDataSource.
    /// </summary>
    private ChartSettingsDto? _chartSettingsDto = new()
    {
        Id = "3e673460-5d7c-4804-8460-2fdc7086d555".ToGuidWithDefault(),
        Position = 0,
        AspectRatioOneToOne = false,
        ShowXZero = false,
        ShowYZero = false,
        Series =
        [
            new ChartSeriesDto()
            {
                YAxisId = "",
                YField = new ChartSeriesDatabaseFieldDto()
                {
                    Name = "V12",
                    Unit = "V"
                },
                LabelFields =
                [
                    new ChartSeriesLabelDto()
                    {
                        Field = "cycle",
                        Unit = "",
                        Format = ""
                    }
                ],
                XAxisId = "",
                XField = new ChartSeriesDatabaseFieldDto()
                {
                    Name = "t",
                    Unit = "s"
                },
                Style = DemoChartSettings.DefaultGray,
                ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
                SourceFileName = "Output.txt",
                SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ResolvedYName = "V12",
            }
        ],
        YAxes =
        [
            new ChartAxisDto()
            {
                ResolvedName = "Y",
                Unit = "V",
                DataType = "decimal",
                Format = "V",
                InitialVisibleRange = new ChartAxisVisibleRangeDto
                {
                    From = "0",
                    To = "12"
                }
            }
        ],
        XAxes =
        [
            new ChartAxisDto
            {
                ResolvedName = "X",
                Unit = "s",
                DataType = "timespan",
                Format = "s",
                InitialVisibleRange = new ChartAxisVisibleRangeDto
                {
                    From = "0",
                    To = "10"
                }
            }
        ]
    };

    /// <summary>
    /// Holds a single resolved slot whose SlotId equals the series' SourceSlotId. Its finished
    /// ScriptExecution id equals _staticDataSource.ScriptExecutionId.
    /// </summary>
    private DataViewDto _dataView = new()
    {
        Id = Guid.Empty,
        Description = "",
        Name = "",
        Type = DataViewTypeDto.OnlineControl,
        Charts = Array.Empty<ChartSettingsDto>(),
        Slots = Array.Empty<DataViewSlotDto>(),
        ResolvedSlots =
        [
            new ResolvedDataViewSlotDto()
            {
                Name = "",
                Outputs = Array.Empty<ChartSourceFileDto>(),
                ResolvedSameColorCountForLineStroke = 0,
                Style = null,
                ResolvedStyle = null,
                SlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ScriptExecution = new ScriptExecutionDto()
                {
                    Id = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
                    Attempt = 0,
                    State = Domain.Common.Contract.ScriptExecutions.ScriptExecutionState.Finished,
                    Experiment = null,
                    Channel = null,
                    TestCell = null,
                    Script = null,
                    RelativeExportPath = null
                },
            }
        ]
    };

    /// <summary>
    /// Seed records t = 1, 2, 3, 5 with V12 = 10, 9, 11, 10 and line numbers 0–3. The handlers only
    /// copy this instance and never edit it.
    /// </summary>
    private StaticDataSeriesInput? _staticDataSource = new StaticDataSeriesInput()
    {
        ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
        FileName = "Output.txt",
        Lines =
        [
            new ScriptExecutionOutputLineDto()
            {
                Values = new Dictionary<string, string>() {{ "t", "1" }, { "V12", "10" }},
                IsRecord = true,
                LineNumber = 0,
            },
            new ScriptExecutionOutputLineDto()
            {
                Values = new Dictionary<string, string>() {{ "t", "2" }, { "V12", "9" }},
                IsRecord = true,
                LineNumber = 1,
            },
            new ScriptExecutionOutputLineDto()
            {
                Values = new Dictionary<string, string>() { { "t", "3" }, { "V12", "11" } },
                IsRecord = true,
                LineNumber = 2,
            },
            new ScriptExecutionOutputLineDto()
            {
                Values = new Dictionary<string, string>() { { "t", "5" }, { "V12", "10" } },
                IsRecord = true,
                LineNumber = 3,
            },
        ]
    };

    /// <summary>
    /// Working copy shared by every handler; it stays null until the first click and then grows
    /// with each later click.
    /// </summary>
    StaticDataSeriesInput? _staticDataSourceDynamic;

    /// <summary>
    /// Appends a line that stays a record, so it survives all later clicks.
    /// </summary>
    private async Task OnAddRecordOnly1Async(MouseEventArgs obj)
    {
        if (_staticDataSourceDynamic is null)
        {
            // Round-trips the seed through the application's JSON options to get a separate
            // instance, so edits to its Lines do not touch _staticDataSource.
            _staticDataSourceDynamic = _staticDataSource.SerializeWithApplicationOptions().DeserializeWithApplicationOptions<StaticDataSeriesInput>();
        }

        // Identity transform: the generated line keeps IsRecord = true.
        AddNext(i =>
        {
            return i;
        });

        // Sends the full accumulated line list on every click, not only the newly added line.
        await JsRuntime.InvokeAsync<string>("window.sciChartManager.addStaticData", [_staticDataSourceDynamic]).ConfigureAwait(false);
    }

    private async Task OnAddDisplayOnly1Async()
    {
        if (_staticDataSourceDynamic is null)
        {
            _staticDataSourceDynamic = _staticDataSource.SerializeWithApplicationOptions().DeserializeWithApplicationOptions<StaticDataSeriesInput>();
        }

        AddNext(i =>
        {
            // A display-only line is removed by the next AddNext, so at most one such line is
            // present at a time.
            i.IsRecord = false;
            return i;
        });

        await JsRuntime.InvokeAsync<string>("window.sciChartManager.addStaticData", [_staticDataSourceDynamic]).ConfigureAwait(false);
    }

    private async Task OnAddLiveDisplayOnly1Async()
    {
        if (_staticDataSourceDynamic is null)
        {
            _staticDataSourceDynamic = _staticDataSource.SerializeWithApplicationOptions().DeserializeWithApplicationOptions<StaticDataSeriesInput>();
        }

        AddNext(i =>
        {
            i.IsRecord = false;
            return i;
        });

        // Must run after AddNext, because AddNext's RemoveAll drops every non-record line and
        // would otherwise delete this marker.
        AddLive();

        await JsRuntime.InvokeAsync<string>("window.sciChartManager.addStaticData", [_staticDataSourceDynamic]).ConfigureAwait(false);
    }

    private void AddNext(Func<ScriptExecutionOutputLineDto, ScriptExecutionOutputLineDto> transform)
    {
        // Drops earlier display-only lines and live markers so that only record lines accumulate
        // and the new values build on them.
        _staticDataSourceDynamic.Lines.RemoveAll(line => line.IsRecord == false);

        // With the seed data, the last t of 5 becomes 5.2. Random.Shared.Next(-10, 10) excludes
        // 10, so the voltage step ranges from -1.0 to 0.9, giving 9.0 to 10.9 from a last V12 of
        // 10.
        var lastTime = _staticDataSourceDynamic.FindLastValue("t") + 0.2;
        var voltage = _staticDataSourceDynamic.FindLastValue("V12") + Random.Shared.Next(-10, 10) / 10.0;
        // Numbers the new line one past the value returned for the record lines.
        var lineNumber = _staticDataSourceDynamic.FindLastRecordOnlyLineNumber() + 1;

        // Invariant culture keeps the decimal point as "." whatever the server culture is,
        // matching the seed's string format.
        var newLine = new ScriptExecutionOutputLineDto()
        {
            Values = new Dictionary<string, string>()
            {
                { "t", lastTime.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                { "V12", voltage.ToString(System.Globalization.CultureInfo.InvariantCulture)}
            },
            IsRecord = true,
            LineNumber = lineNumber,
        };

        // The transform may change the line in place or return a different one; whichever it
        // returns is the line that gets added.
        newLine = transform(newLine);

        _staticDataSourceDynamic.Lines.Add(newLine);
    }

    private void AddLive()
    {
        // Marker line carrying only _LiveData = "True", with the greatest possible line number. It
        // is not a record, so the next AddNext removes it.
        var newLine = new ScriptExecutionOutputLineDto()
        {
            Values = new Dictionary<string, string>()
            {
                { "_LiveData", bool.TrueString }
            },
            IsRecord = false,
            LineNumber = Int64.MaxValue,
        };

        _staticDataSourceDynamic.Lines.Add(newLine);
    }

    private async Task OnAddGapAsync()
    {
        if (_staticDataSourceDynamic is null)
        {
            _staticDataSourceDynamic = _staticDataSource.SerializeWithApplicationOptions().DeserializeWithApplicationOptions<StaticDataSeriesInput>();
        }

        // Adds _SeriesBreakBefore to the generated line. The line stays a record, so the flag
        // persists across later clicks.
        AddNext(i =>
        {
            i.Values["_SeriesBreakBefore"] = "true";
            return i;
        });

        await JsRuntime.InvokeAsync<string>("window.sciChartManager.addStaticData", [_staticDataSourceDynamic]).ConfigureAwait(false);
    }

    /// <summary>
    /// Filled in by Blazor's injection before any handler runs; the null! initializer only silences
    /// the nullable warning.
    /// </summary>
    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    private bool _isAutoscroll = false;
}
