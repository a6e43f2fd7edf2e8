/*
 * Renders a compact, paged grid that lists the script executions of one test cell. BuildRenderTree
 * sets up the grid and passes it three templates: a fixed header, one row per execution drawn by
 * RenderExecutionRow, and an expandable detail panel drawn by RenderExpandedRow. Each row hands
 * its State column to RenderStateCell, which adds a dropdown through RenderBrokenImportDropdown
 * when an import is broken. The dropdown's items call RetryDataImportAsync, which sends a retry
 * command through the injected server connection. The three required parameters must be set before
 * the first render, because the data provider and the storage key read them.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells.Helpers;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Layout;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.ScriptExecutions;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

/// <summary>
/// The list shown when expanding the row of a <see cref="ExperimentTestCellDto" />
/// </summary>
public class ExperimentTestCellExecutionList : ComponentBase
{
    /// <summary>
    /// Source of the rows: the grid's data provider reads this cell's Executions each time it asks
    /// for data, and the cell's TestCellId is the last part of the state storage key.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public required ExperimentTestCellDto TestCell { get; set; }
    
    /// <summary>
    /// Used only for its Id, which is the first id in the grid's state storage key.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public required ExperimentDto Experiment { get; set; }
    
    /// <summary>
    /// Used only for its Id, which is the middle id in the grid's state storage key, so the same
    /// test cell in two groups keeps separate grid state.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public required ExperimentCellGroupDto Group { get; set; }

    /// <summary>
    /// Builds the grid by hand, with fixed sequence numbers that the renderer uses to match frames
    /// between renders, so a number must stay tied to the same source position. The gaps between
    /// 10, 17 and 196 leave room for the numbers used inside the header, row and expanded-row
    /// methods.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The grid is typed to ExperimentScriptExecutionDto, so every template below receives a
        // single execution as its context.
        builder.OpenComponent<ElGrid<ExperimentScriptExecutionDto>>(0);
        // The provider wraps a lambda rather than a snapshot, so each call copies the current
        // TestCell.Executions into a new list, and a later parameter update shows up on the next
        // data request.
        builder.AddComponentParameter(1, "DataProvider",
            (IElGridDataProvider<ExperimentScriptExecutionDto>)new DelegateElGridDataProvider<ExperimentScriptExecutionDto>(
                () => this.TestCell.Executions.ToList(), null));
        // Rows are keyed by ScriptExecutionId, which lets the grid keep selection and expansion
        // tied to the same execution when the list is rebuilt.
        builder.AddComponentParameter(2, "ItemKeySelector",
            new Func<ExperimentScriptExecutionDto, Guid>(execution => execution.ScriptExecutionId));
        // Shows ten rows per page at first and allows selecting one row at a time without a radio
        // button.
        builder.AddComponentParameter(3, "Settings", new ElGridSettings
        {
            InitialPageSize = 10,
            SelectionMode = ElGridSelectionMode.NoRadioButtonSingleSelect,
        });
        builder.AddComponentParameter(4, "Size", ElGrid<ExperimentScriptExecutionDto>.ElGridSize.Small);
        // The key joins three ids, for example experiment A, group B and cell C give
        // "experiment-executions/A/B/C", so each cell in each group of each experiment keeps its
        // own grid state.
        builder.AddComponentParameter(5, "StateStorageKey",
            $"experiment-executions/{this.Experiment.Id}/{this.Group.Id}/{this.TestCell.TestCellId}");
        // Seven matches the column count: two unlabeled header cells plus Script, State, Progress,
        // Time and Cycle, and the seven ElGridCell components in each row. Adding or removing a
        // column means changing this value too.
        builder.AddComponentParameter(6, "ExpandedColSpan", (short)7);
        // Every row gets an expand control, and the next parameter starts every row collapsed.
        builder.AddComponentParameter(7, "ShowExpandSelector", new Func<ExperimentScriptExecutionDto, bool>(_ => true));
        builder.AddComponentParameter(8, "IsInitialExpandedSelector", new Func<ExperimentScriptExecutionDto, bool>(_ => false));
        // No filter template is passed, so this list has no filter area.
        builder.AddComponentParameter(9, "FilterTemplate", null);
        builder.AddAttribute(10, "TableHeadTemplate", new RenderFragment(this.RenderTableHead));
        // Each execution becomes a fragment that calls RenderExecutionRow with that execution. The
        // expanded content below works the same way through RenderExpandedRow.
        builder.AddAttribute(17, "TableRowTemplate", (RenderFragment<ExperimentScriptExecutionDto>)(execution =>
            rowBuilder => this.RenderExecutionRow(rowBuilder, execution)));
        builder.AddAttribute(196, "ExpandedRowContent", (RenderFragment<ExperimentScriptExecutionDto>)(execution =>
            rowBuilder => this.RenderExpandedRow(rowBuilder, execution)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Seven header cells, the first two with class w-0 and no text, one above each cell that
    /// RenderExecutionRow emits. Header order must match row order.
    /// </summary>
    private void RenderTableHead(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(11, "<th class=\"w-0\"></th>\n\t\t<th class=\"w-0\"></th>\n\t\t");
        builder.AddMarkupContent(12, "<th>Script</th>\n\t\t");
        builder.AddMarkupContent(13, "<th>State</th>\n\t\t");
        builder.AddMarkupContent(14, "<th>Progress</th>\n\t\t");
        builder.AddMarkupContent(15, "<th>Time</th>\n\t\t");
        builder.AddMarkupContent(16, "<th>Cycle</th>");
    }

    /// <summary>
    /// Emits the seven cells of one row in header order: actions, status icons, script link, state,
    /// progress, time and cycle. The markup strings between the cells only carry whitespace.
    /// </summary>
    private void RenderExecutionRow(RenderTreeBuilder builder, ExperimentScriptExecutionDto execution)
    {
        // ScriptTime is treated as a number of seconds, for example 3725 becomes 1 h 2 min 5 s. It
        // is converted once here and used by both the tooltip text and the visible text of the
        // Time cell.
        var scriptTime = TimeSpan.FromSeconds(execution.ScriptTime);

        builder.OpenComponent<ElGridCell>(18);
        builder.AddComponentParameter(19, "ResponsiveLabel", "Actions");
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            // The first column holds the per-execution context menu, which gets the whole
            // execution object.
            cellBuilder.OpenComponent<ScriptExecutionContextMenu>(21);
            cellBuilder.AddComponentParameter(22, "Execution", execution);
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(23, "\n\n\t\t");

        builder.OpenComponent<ElGridCell>(24);
        builder.AddComponentParameter(25, "CssClass", "ps-0 pe-0");
        builder.AddAttribute(26, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            // RenderCounter receives a key unique to this execution ("sei-" plus its id) and the
            // execution itself as Data1.
            cellBuilder.OpenComponent<RenderCounter>(27);
            cellBuilder.AddComponentParameter(28, "Key", $"sei-{execution.ScriptExecutionId}");
            cellBuilder.AddComponentParameter(29, "Data1", (object)execution);
            cellBuilder.CloseComponent();
            cellBuilder.AddMarkupContent(30, "\n\t\t\t");
            // The notification icon takes a collection, so the single execution is wrapped in a
            // one-element array.
            cellBuilder.OpenComponent<ScriptExecutionNotificationIcon>(31);
            cellBuilder.AddComponentParameter(32, "CssClass", "experiment-script-execution-item__notification");
            cellBuilder.AddComponentParameter(33, "Executions", new[] { execution });
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(34, "\n\n\t\t");

        builder.OpenComponent<ElGridCell>(35);
        builder.AddComponentParameter(36, "ResponsiveLabel", "Script");
        builder.AddAttribute(37, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            // The script name is a link to the single-cell data view of this execution, built from
            // its ScriptExecutionId.
            cellBuilder.OpenComponent<ElLinkButton>(38);
            cellBuilder.AddComponentParameter(39, "Icon", FontAwesomeIcon.ChartLine);
            cellBuilder.AddComponentParameter(40, "Text", execution.Script.ScriptName);
            cellBuilder.AddComponentParameter(41, "CssClassTooltip", "d-block");
            cellBuilder.AddComponentParameter(42, "NavigationPath",
                ElNavigationTargets.GetSingleCellDataViewNavigationPath(execution.ScriptExecutionId));
            cellBuilder.AddAttribute(43, "TooltipTemplate", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenElement(44, "div");
                tooltipBuilder.AddAttribute(45, "class", "text-start");
                tooltipBuilder.AddMarkupContent(46, "\n\t\t\t\t\t\tStart on:\n");
                // A tooltip on the link shows the start time in the "f" format (long date with
                // short time, in the current culture). Executions with no StartedOn show "Not
                // started".
                if (execution.StartedOn.HasValue)
                {
                    tooltipBuilder.AddContent(47, execution.StartedOn.Value.ToString("f"));
                }
                else
                {
                    tooltipBuilder.AddContent(48, "Not started");
                }
                tooltipBuilder.CloseElement();
            }));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(49, "\n\n\t\t");

        builder.OpenComponent<ElGridCell>(50);
        builder.AddComponentParameter(51, "ResponsiveLabel", "State");
        // The State cell is complex enough to have its own method. Numbers 53 to 153 are used by
        // it and by the dropdown method, so the row continues at 154.
        builder.AddAttribute(52, "ChildContent", (RenderFragment)(cellBuilder => this.RenderStateCell(cellBuilder, execution)));
        builder.CloseComponent();
        builder.AddMarkupContent(154, "\n\n\t\t");

        builder.OpenComponent<ElGridCell>(155);
        builder.AddComponentParameter(156, "ResponsiveLabel", "Progress");
        builder.AddAttribute(157, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.OpenElement(158, "div");
            cellBuilder.AddAttribute(159, "class", "experiment-script-execution-item__progress text-nowrap");
            cellBuilder.OpenComponent<ElProgressBar>(160);
            // Progress is passed to the progress bar unchanged, on a 0 to 100 scale, which the
            // range check below shows.
            cellBuilder.AddComponentParameter(161, "Value", execution.Progress);
            cellBuilder.CloseComponent();
            // Any value outside 0 to 100, for example -5 or 140, counts as invalid. The bar still
            // renders with it, and an info icon with an explaining tooltip is added after the bar.
            // A value of exactly 0 or 100 is valid.
            var isInvalidProgress = execution.Progress < 0d || execution.Progress > 100d;
            if (isInvalidProgress)
            {
                cellBuilder.OpenComponent<ElTooltip2>(162);
                cellBuilder.AddComponentParameter(163, "CssClass", "text-nowrap");
                cellBuilder.AddAttribute(164, "TooltipTemplate", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.AddMarkupContent(168, "\n\t\t\t\t\t\t\tAn invalid progress value indicates that there is an issue with calculating the progress in\n\t\t\t\t\t\t\tthe lua script\n\t\t\t\t\t\t");
                }));
                cellBuilder.AddAttribute(167, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<HxIcon>(165);
                    contentBuilder.AddComponentParameter(166, "Icon", FontAwesomeIcon.CircleInfo);
                    contentBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(169, "\n\n\t\t");

        builder.OpenComponent<ElGridCell>(170);
        builder.AddComponentParameter(171, "ResponsiveLabel", "Time");
        builder.AddAttribute(172, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            // The visible text is the hours format of scriptTime next to a clock icon. The tooltip
            // shows the same duration in the other execution format.
            cellBuilder.OpenComponent<ElTooltip2>(173);
            cellBuilder.AddComponentParameter(174, "CssClass", "text-nowrap");
            cellBuilder.AddAttribute(175, "TooltipTemplate", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.AddContent(176, TimeSpanExtensions.ToScriptExecutionFormat(scriptTime));
            }));
            cellBuilder.AddAttribute(177, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<HxIcon>(178);
                contentBuilder.AddComponentParameter(179, "Icon", FontAwesomeIcon.ClockThree);
                contentBuilder.CloseComponent();
                contentBuilder.AddMarkupContent(180, "\n\t\t\t\t\t");
                contentBuilder.AddContent(181, TimeSpanExtensions.ToScriptExecutionHoursFormat(scriptTime));
            }));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(182, "\n\n\t\t");

        builder.OpenComponent<ElGridCell>(183);
        builder.AddComponentParameter(184, "ResponsiveLabel", "Cycle");
        builder.AddAttribute(185, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            // The Cycle cell stays empty when Cycle is zero or negative. A positive value, for
            // example 3, shows a rotate icon with "3" and a tooltip reading "Cycle: 3".
            if (execution.Cycle > 0)
            {
                cellBuilder.OpenComponent<ElTooltip2>(186);
                cellBuilder.AddComponentParameter(187, "CssClass", "text-nowrap");
                cellBuilder.AddAttribute(188, "TooltipTemplate", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.AddMarkupContent(189, "\n\t\t\t\t\t\tCycle: ");
                    tooltipBuilder.AddContent(190, (object)execution.Cycle);
                }));
                cellBuilder.AddAttribute(191, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<HxIcon>(192);
                    contentBuilder.AddComponentParameter(193, "Icon", FontAwesomeIcon.ArrowRotateRight);
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(194, "\n\t\t\t\t\t\t");
                    contentBuilder.AddContent(195, (object)execution.Cycle);
                }));
                cellBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws the state column as one outer div. First it draws either a temperature-wait line or
    /// the normal state, then any number of runtime-state badges, each checked on its own, so for
    /// example FullQueue and NoConnection can appear together.
    /// </summary>
    private void RenderStateCell(RenderTreeBuilder builder, ExperimentScriptExecutionDto execution)
    {
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "experiment-script-execution-item__state");

        var temperature = execution.TemperatureRequest;
        // A temperature request that is still waiting takes the place of the normal state display.
        // Once IsDoneWaiting is true, or there is no request, the else branch shows the state
        // name, icon and description.
        if (temperature != null && !temperature.IsDoneWaiting)
        {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "el-color-success text-nowrap");
            builder.OpenComponent<HxIcon>(57);
            builder.AddComponentParameter(58, "Icon", FontAwesomeIcon.TemperatureHalf);
            builder.CloseComponent();
            builder.AddMarkupContent(59, "\n\t\t\t\t\t\tWaiting for ");
            // The set-point temperature is shown through the WebUi temperature string helper,
            // after the words "Waiting for".
            builder.AddContent(60, WebUiExtensions.ToTemperatureString(temperature.SetPointTemperature));
            // The countdown and its tooltip appear only when an end time is known. Without one,
            // only the set point is shown.
            if (temperature.WillWaitUntil.HasValue)
            {
                builder.OpenComponent<ElTooltip2>(61);
                builder.AddAttribute(62, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(63, "span");
                    contentBuilder.AddAttribute(64, "class", "text-muted ms-1");
                    contentBuilder.OpenComponent<HxIcon>(65);
                    contentBuilder.AddComponentParameter(66, "Icon", FontAwesomeIcon.Clock);
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(67, "\n\t\t\t\t\t\t\t\t\t\t");
                    contentBuilder.OpenComponent<ElTimeSpanCountdownToZero>(68);
                    // The countdown component counts down to WillWaitUntil, and the tooltip shows
                    // the same moment as a fixed "HH:mm:ss dd.MM.yyyy" string.
                    contentBuilder.AddComponentParameter(69, "Until", temperature.WillWaitUntil.Value);
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                }));
                builder.AddAttribute(70, "TooltipTemplate", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenElement(71, "span");
                    tooltipBuilder.AddAttribute(72, "class", "text-wrap");
                    tooltipBuilder.AddMarkupContent(73, "\n\t\t\t\t\t\t\t\t\t\tWaiting for the set duration until ");
                    tooltipBuilder.AddContent(74, temperature.WillWaitUntil.Value.ToString("HH:mm:ss dd.MM.yyyy"));
                    tooltipBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(75, "div");
            // Class, icon and display name all come from the ScriptExecutionStateUiHelpers, keyed
            // by ScriptExecutionState, so a new state value needs entries there to show correctly.
            builder.AddAttribute(76, "class", ScriptExecutionStateUiHelpers.GetClass(execution.ScriptExecutionState));
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "text-nowrap");
            builder.OpenComponent<HxIcon>(79);
            builder.AddComponentParameter(80, "Icon", ScriptExecutionStateUiHelpers.GetIcon(execution.ScriptExecutionState));
            builder.CloseComponent();
            builder.AddMarkupContent(81, "\n\t\t\t\t\t\t\t");
            builder.AddContent(82, ScriptExecutionStateUiHelpers.GetName(execution.ScriptExecutionState));
            builder.CloseElement();
            // The description line is added only when the text is neither null nor empty, so no
            // empty div is rendered.
            if (!StringExtensions.IsNullOrEmpty(execution.ScriptExecutionStateDescription))
            {
                builder.OpenElement(83, "div");
                builder.AddContent(84, execution.ScriptExecutionStateDescription);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        // RuntimeState is a collection of flags. Each Contains check below is independent and adds
        // its own line in a fixed order: storage, queue, deleting, exporting, connection, broken
        // import.
        if (execution.RuntimeState.Contains(ExperimentScriptExecutionRuntimeStateDto.FullStorage))
        {
            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "el-color-danger text-nowrap");
            builder.OpenComponent<HxIcon>(87);
            builder.AddComponentParameter(88, "Icon", FontAwesomeIcon.HardDrive);
            builder.CloseComponent();
            builder.AddMarkupContent(89, "\n\t\t\t\t\t\tFull Storage\n\t\t\t\t\t");
            builder.CloseElement();
        }
        if (execution.RuntimeState.Contains(ExperimentScriptExecutionRuntimeStateDto.FullQueue))
        {
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "el-color-warning text-nowrap");
            builder.OpenComponent<HxIcon>(92);
            builder.AddComponentParameter(93, "Icon", FontAwesomeIcon.Database);
            builder.CloseComponent();
            builder.AddMarkupContent(94, "\n\t\t\t\t\t\tFull Queue (please wait)\n\t\t\t\t\t");
            builder.CloseElement();
        }
        if (execution.RuntimeState.Contains(ExperimentScriptExecutionRuntimeStateDto.Deleting))
        {
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "text-nowrap");
            builder.OpenComponent<HxIcon>(97);
            builder.AddComponentParameter(98, "Icon", FontAwesomeIcon.BroomWide);
            builder.CloseComponent();
            builder.AddMarkupContent(99, "\n\t\t\t\t\t\tDeleting..\n\t\t\t\t\t");
            builder.CloseElement();
        }
        // Exporting uses the same HardDrive icon as Full Storage, but without the danger color
        // class.
        if (execution.RuntimeState.Contains(ExperimentScriptExecutionRuntimeStateDto.Exporting))
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "text-nowrap");
            builder.OpenComponent<HxIcon>(102);
            builder.AddComponentParameter(103, "Icon", FontAwesomeIcon.HardDrive);
            builder.CloseComponent();
            builder.AddMarkupContent(104, "\n\t\t\t\t\t\tExporting..\n\t\t\t\t\t");
            builder.CloseElement();
        }
        if (execution.RuntimeState.Contains(ExperimentScriptExecutionRuntimeStateDto.NoConnection))
        {
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "el-color-warning text-nowrap");
            builder.OpenComponent<HxIcon>(107);
            builder.AddComponentParameter(108, "Icon", FontAwesomeIcon.WifiSlash);
            builder.CloseComponent();
            builder.AddMarkupContent(109, "\n\t\t\t\t\t\tLost Connection\n\t\t\t\t\t");
            builder.CloseElement();
        }
        // A broken import shows a warning-colored dropdown instead of a plain line, so the user
        // can choose how to recover. The menu content comes from RenderBrokenImportDropdown.
        if (execution.RuntimeState.Contains(ExperimentScriptExecutionRuntimeStateDto.BrokenImport))
        {
            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "el-color-warning");
            builder.OpenComponent<HxDropdownButtonGroup>(112);
            builder.AddComponentParameter(113, "Direction", DropdownDirection.End);
            builder.AddAttribute(114, "ChildContent", (RenderFragment)(dropdownBuilder => this.RenderBrokenImportDropdown(dropdownBuilder, execution)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Builds a small warning toggle button and a menu with an explanation and three actions. All
    /// three actions call RetryDataImportAsync, with different arguments.
    /// </summary>
    private void RenderBrokenImportDropdown(RenderTreeBuilder builder, ExperimentScriptExecutionDto execution)
    {
        builder.OpenComponent<HxDropdownToggleButton>(115);
        builder.AddComponentParameter(116, "Color", (ThemeColor?)ThemeColor.Warning);
        // The triangle icon is switched to its solid variant through MakeSolid before it is
        // passed.
        builder.AddComponentParameter(117, "Icon", FontAwesomeIcon.TriangleExclamation.MakeSolid());
        builder.AddComponentParameter(118, "Size", (ButtonSize?)ButtonSize.Small);
        builder.AddAttribute(119, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.AddMarkupContent(120, "\n\t\t\t\t\t\t\t\tBroken Import\n\t\t\t\t\t\t\t");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(121, "\n\t\t\t\t\t\t\t");
        builder.OpenComponent<HxDropdownMenu>(122);
        builder.AddAttribute(123, "ChildContent", (RenderFragment)(menuBuilder =>
        {
            menuBuilder.OpenComponent<HxDropdownItemText>(124);
            menuBuilder.AddAttribute(125, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.OpenElement(126, "span");
                textBuilder.AddAttribute(127, "class", "text-small");
                textBuilder.OpenComponent<HxIcon>(128);
                textBuilder.AddComponentParameter(129, "Icon", FontAwesomeIcon.CircleInfo);
                textBuilder.CloseComponent();
                textBuilder.AddMarkupContent(130, "\n\t\t\t\t\t\t\t\t\t\tData was missing during the import from the PAT-Tester.\n\t\t\t\t\t\t\t\t\t\tA lost network connection may be the cause.\n\t\t\t\t\t\t\t\t\t\tPlease select one of the following options:\n\t\t\t\t\t\t\t\t\t");
                textBuilder.CloseElement();
            }));
            menuBuilder.CloseComponent();
            menuBuilder.AddMarkupContent(131, "\n\t\t\t\t\t\t\t\t");
            menuBuilder.OpenComponent<HxDropdownDivider>(132);
            menuBuilder.CloseComponent();
            menuBuilder.AddMarkupContent(133, "\n\t\t\t\t\t\t\t\t");

            // Retry for this execution only: its id with ignoreGaps false.
            menuBuilder.OpenComponent<HxDropdownItemNavLink>(134);
            menuBuilder.AddComponentParameter(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                async () => await this.RetryDataImportAsync(execution.ScriptExecutionId, false).ConfigureAwait(false)));
            menuBuilder.AddAttribute(136, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<HxIcon>(137);
                itemBuilder.AddComponentParameter(138, "Icon", FontAwesomeIcon.RotateLeft);
                itemBuilder.CloseComponent();
                itemBuilder.AddMarkupContent(139, "\n\t\t\t\t\t\t\t\t\tRetry\n\t\t\t\t\t\t\t\t");
            }));
            menuBuilder.CloseComponent();
            menuBuilder.AddMarkupContent(140, "\n\t\t\t\t\t\t\t\t");

            // The "Retry All" item sends a null execution id with ignoreGaps false, so the command
            // carries no ScriptExecutionId.
            menuBuilder.OpenComponent<HxDropdownItemNavLink>(141);
            menuBuilder.AddComponentParameter(142, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                async () => await this.RetryDataImportAsync(null, false).ConfigureAwait(false)));
            menuBuilder.AddAttribute(143, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<HxIcon>(144);
                itemBuilder.AddComponentParameter(145, "Icon", FontAwesomeIcon.RotateLeft);
                itemBuilder.CloseComponent();
                itemBuilder.AddMarkupContent(146, "\n\t\t\t\t\t\t\t\t\tRetry All\n\t\t\t\t\t\t\t\t");
            }));
            menuBuilder.CloseComponent();
            menuBuilder.AddMarkupContent(147, "\n\t\t\t\t\t\t\t\t");

            // "Ignore Gaps and Continue" sends this execution's id with ignoreGaps true, which
            // sets IgnoreMissingLineNumbers and changes the action description.
            menuBuilder.OpenComponent<HxDropdownItemNavLink>(148);
            menuBuilder.AddComponentParameter(149, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                async () => await this.RetryDataImportAsync(execution.ScriptExecutionId, true).ConfigureAwait(false)));
            menuBuilder.AddAttribute(150, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<HxIcon>(151);
                itemBuilder.AddComponentParameter(152, "Icon", FontAwesomeIcon.BinarySlash);
                itemBuilder.CloseComponent();
                itemBuilder.AddMarkupContent(153, "\n\t\t\t\t\t\t\t\t\tIgnore Gaps and Continue\n\t\t\t\t\t\t\t\t");
            }));
            menuBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The expanded panel always shows a Statistics box with line count and rate. An Output
    /// Variables box follows only when the execution has at least one output variable.
    /// </summary>
    private void RenderExpandedRow(RenderTreeBuilder builder, ExperimentScriptExecutionDto execution)
    {
        builder.OpenComponent<DetailsRow>(197);
        builder.AddAttribute(198, "ChildContent", (RenderFragment)(rowBuilder =>
        {
            rowBuilder.OpenComponent<DetailsBox>(199);
            rowBuilder.AddComponentParameter(200, "Title", "Statistics");
            rowBuilder.AddAttribute(201, "ChildContent", (RenderFragment)(boxBuilder =>
            {
                boxBuilder.OpenElement(202, "div");
                boxBuilder.AddAttribute(203, "class", "d-table");

                boxBuilder.OpenElement(204, "div");
                boxBuilder.AddAttribute(205, "class", "d-table-row");
                boxBuilder.AddMarkupContent(206, "<div class=\"d-table-cell text-muted pe-2\">Lines:</div>\n\t\t\t\t\t\t");
                boxBuilder.OpenElement(207, "div");
                boxBuilder.AddAttribute(208, "class", "d-table-cell text-nowrap");
                boxBuilder.OpenComponent<HxIcon>(209);
                boxBuilder.AddComponentParameter(210, "Icon", FontAwesomeIcon.File);
                boxBuilder.CloseComponent();
                boxBuilder.AddMarkupContent(211, "\n\t\t\t\t\t\t\t");
                // The formatted line count is cast to MarkupString, so its text is inserted as raw
                // HTML instead of being encoded. Whatever the integer formatter returns, including
                // any tags, reaches the page as markup.
                boxBuilder.AddContent(212, (MarkupString)IntegerExtensions.ToScriptExecutionFormat(execution.LineCount));
                boxBuilder.CloseElement();
                boxBuilder.CloseElement();
                boxBuilder.AddMarkupContent(213, "\n\t\t\t\t\t");

                boxBuilder.OpenElement(214, "div");
                boxBuilder.AddAttribute(215, "class", "d-table-row");
                boxBuilder.AddMarkupContent(216, "<div class=\"d-table-cell text-muted pe-2\">Rate:</div>\n\t\t\t\t\t\t");
                boxBuilder.OpenElement(217, "div");
                // Colors the rate by its value. Above 20 lines per second it uses danger, above 2
                // it uses warning, otherwise no extra class. For example, 25.0 is danger, 20.0 and
                // 5.3 are warning, and 1.5 has no color. With no color the class is "d-table-cell
                // " with a trailing space.
                var rateClass = execution.AvgLinesPerSeconds > 20d
                    ? "el-color-danger"
                    : execution.AvgLinesPerSeconds > 2d ? "el-color-warning" : "";
                boxBuilder.AddAttribute(218, "class", "d-table-cell " + rateClass);
                boxBuilder.OpenElement(219, "div");
                boxBuilder.AddAttribute(220, "class", "d-flex gap-1 text-nowrap");
                boxBuilder.OpenComponent<HxIcon>(221);
                boxBuilder.AddComponentParameter(222, "Icon", FontAwesomeIcon.GaugeMax);
                boxBuilder.CloseComponent();
                boxBuilder.AddMarkupContent(223, "\n\t\t\t\t\t\t\t\t");
                boxBuilder.OpenElement(224, "span");
                // The rate is shown with one decimal and a "/s" suffix, for example 5.25 displays
                // as about "5.3/s", following .NET's rounding of the "0.0" format.
                boxBuilder.AddContent(225, execution.AvgLinesPerSeconds.ToString("0.0"));
                boxBuilder.AddContent(226, "/s");
                boxBuilder.CloseElement();
                boxBuilder.CloseElement();
                boxBuilder.CloseElement();
                boxBuilder.CloseElement();

                boxBuilder.CloseElement();
            }));
            rowBuilder.CloseComponent();

            // Any() checks for at least one output variable, so no empty box is rendered.
            // OutputVariables must not be null here.
            if (execution.OutputVariables.Any())
            {
                rowBuilder.OpenComponent<DetailsBox>(227);
                rowBuilder.AddComponentParameter(228, "Title", "Output Variables");
                rowBuilder.AddComponentParameter(229, "TooltipText", "Variables are passed to ALL following scripts.");
                rowBuilder.AddAttribute(230, "ChildContent", (RenderFragment)(boxBuilder =>
                {
                    boxBuilder.OpenComponent<OutputVariablesViewer>(231);
                    boxBuilder.AddComponentParameter(232, "Variables", execution.OutputVariables);
                    boxBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Sends a RetryPatTesterDataImport command through the error-handling server connection. The
    /// second argument is a short action description, "ignore import data gaps" when ignoreGaps is
    /// true and "retry data import" otherwise. A null executionId leaves ScriptExecutionId null in
    /// the command, as the "Retry All" item does.
    /// </summary>
    private async Task RetryDataImportAsync(Guid? executionId, bool ignoreGaps)
    {
        await this.ServerConnection.ExecuteAsync(new RetryPatTesterDataImport()
        {
            ScriptExecutionId = executionId,
            IgnoreMissingLineNumbers = ignoreGaps,
        }, ignoreGaps ? "ignore import data gaps" : "retry data import").ConfigureAwait(false);
    }
    
    /// <summary>
    /// Set by dependency injection before the component renders. The null! initializer only
    /// silences the nullable warning, so this property is meant to be used only after injection.
    /// </summary>
    [Inject] private IErrorHandledServerConnection ServerConnection { get; set; } = null!;
}
