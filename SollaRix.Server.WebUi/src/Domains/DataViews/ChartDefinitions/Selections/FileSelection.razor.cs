/*
 * Lets the user choose which output file of a script execution feeds a chart series. Each time
 * parameters are set, the component looks up the series' slot, finds that slot's script execution,
 * and lists the execution's output file names, leaving out four log and variable files. It then
 * snaps Series.SourceFileName to the matching list entry. When the series names a file that is not
 * in the list, it shows a NotInDataSourceField in place of the dropdown, whose reset picks the
 * first available file. Choices are written into Series and reported through SeriesChanged.
 */
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Shared.Controls.Inputs;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections
{
    public class FileSelection : ComponentBase
    {
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        [Parameter]
        public required DataViewDto DataView { get; set; }

        [Parameter]
        public string Label { get; set; } = "Select File";

        [Parameter]
        public FileSize Size { get; set; } = FileSize.Regular;

        [Parameter]
        public required UpdateChartSeriesDto Series { get; set; }

        [Parameter]
        public EventCallback<UpdateChartSeriesDto> SeriesChanged { get; set; }

        /// <summary>
        /// A null list (no execution resolved yet) and an empty list both yield the "No output
        /// tables found" text.
        /// </summary>
        private string NullText => _files?.Any() != true ? "No output tables found" : "Select output table";
        /// <summary>
        /// A series with no file name (null or empty) counts as in source, since there is nothing
        /// to be missing. A named file is in source only if the loaded list contains it, so a name
        /// with a null list is false.
        /// </summary>
        public bool IsInSource
        {
            get
            {
                var sourceFileName = Series.SourceFileName;
                if (sourceFileName != "" && sourceFileName != null)
                {
                    return _files?.Any(i => i == Series.SourceFileName) == true;
                }
                return true;
            }
        }

        /// <summary>
        /// Null means the series has no slot or execution id; an empty array means the execution id
        /// did not resolve or it has no remaining outputs.
        /// </summary>
        private string[]? _files = null;

        private InputSize SelectedInputSize => Size == FileSize.Small ? InputSize.Small : InputSize.Regular;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IsInSource)
            {
                builder.OpenComponent<HxSelect<string, string>>(0);
                builder.AddComponentParameter(1, "Placeholder", "Select file");
                builder.AddComponentParameter(2, "CssClass", CssClass);
                builder.AddComponentParameter(3, "InputSize", (InputSize?)SelectedInputSize);
                builder.AddComponentParameter(4, "Label", Label);
                // The dropdown can only be used once the series has a slot selected.
                builder.AddComponentParameter(5, "Enabled", (bool?)Series.SourceSlotId.HasValue);
                builder.AddComponentParameter(6, "Data", (IEnumerable<string>?)_files);
                builder.AddComponentParameter(7, "TextSelector", new Func<string, string>(f => f ?? string.Empty));
                builder.AddComponentParameter(8, "ValueSelector", new Func<string, string>(f => f ?? string.Empty));
                builder.AddComponentParameter(9, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
                builder.AddComponentParameter(10, "NullText", NullText);
                builder.AddComponentParameter(11, "Nullable", (bool?)false);
                builder.AddComponentParameter(12, "NullDataText", "Loading files...");
                builder.AddComponentParameter(13, "Value", Series.SourceFileName);
                builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
                {
                    Series.SourceFileName = value;
                    await OnStateChangedAsync();
                }));
                builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => Series.SourceFileName));
                builder.CloseComponent();
                // The return keeps the not-in-source fallback below from also rendering.
                return;
            }

            builder.OpenComponent<NotInDataSourceField>(16);
            builder.AddComponentParameter(17, "Label", Label);
            builder.AddComponentParameter(18, "Text", Series.SourceFileName);
            builder.AddComponentParameter(19, "CssClass", CssClass);
            builder.AddComponentParameter(20, "Size", SelectedInputSize);
            builder.AddComponentParameter(21, "OnReset", EventCallback.Factory.Create(this, async () =>
            {
                // Reset takes the first listed file, or null when the list is null or empty, and
                // notifies the parent directly.
                Series.SourceFileName = _files?.FirstOrDefault();
                await SeriesChanged.InvokeAsync(Series).ConfigureAwait(false);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. For example, outputs "Result.csv" and
        /// "log.txt" give a list holding only "Result.csv".
        /// </summary>
        private Task LoadFilesAsync(Guid? scriptExecutionId)
        {
            if (scriptExecutionId == null)
            {
                _files = null;
                return Task.CompletedTask;
            }

            // Matching uses ScriptExecution.Id on ResolvedSlots, while the id itself comes from
            // Slots via ScriptExecutionId.
            var item = DataView.ResolvedSlots.FirstOrDefault(i => i.ScriptExecution.Id == scriptExecutionId);
            _files = item?.Outputs
                .Select(i => i.FileName)
                .Where(i => i is not ("Progress.txt" or "log.txt" or "Output-Variables.txt" or "Input-Variables.txt"))
                .ToArray() ?? [];

            return Task.CompletedTask;
        }

        protected override async Task OnParametersSetAsync()
        {
            await LoadFilesAsync(GetScriptExecutionIdForSeries(Series)).ConfigureAwait(false);

            // This changes Series without raising SeriesChanged. An empty name, which counts as in
            // source, usually finds no match and becomes null.
            if (IsInSource)
            {
                Series.SourceFileName = _files?.FirstOrDefault(i => i == Series.SourceFileName);
            }
        }

        private Guid? GetScriptExecutionIdForSeries(UpdateChartSeriesDto series)
        {
            // Returns null when no slot has the series' SourceSlotId or that slot has no script
            // execution.
            return DataView.Slots.FirstOrDefault(i => i.SlotId == series.SourceSlotId)?.ScriptExecution?.ScriptExecutionId;
        }
        private async Task OnStateChangedAsync()
        {
            await SeriesChanged.InvokeAsync(Series).ConfigureAwait(false);
        }
    }
}
