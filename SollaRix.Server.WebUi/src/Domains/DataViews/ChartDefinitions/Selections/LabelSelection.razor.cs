/*
 * Blazor component logic for choosing chart series labels from output fields: a working list is
 * reset from Labels on each parameter update, then rebuilt against the data source and reported
 * through LabelsChanged.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Controls.Inputs;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections
{
    public partial class LabelSelection : ComponentBase
    {
        [Parameter]
        public required OutputFieldDto[] LabelsDataSource { get; set; }

        [Parameter]
        public required ChartSeriesLabelDto[] Labels { get; set; }

        [Parameter]
        public EventCallback<ChartSeriesLabelDto[]> LabelsChanged { get; set; }

        [Parameter]
        public string Label { get; set; } = "";

        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        [Parameter]
        public FileSize Size { get; set; } = FileSize.Regular;

        List<ChartSeriesLabelDto> _selectedLabels = new();

        public ChartSeriesLabelDto[] GetDataSource() => LabelsDataSource.Select(i => i.ToLabelDto()).ToArray();
        protected override void OnParametersSet()
        {
            // Runs on every parameter set, so local edits are replaced by the parent's Labels.
            _selectedLabels = Labels.ToList();
        }

        public async Task OnLabelsChangedAsync()
        {
            // Keeps data-source entries whose Field is selected, so order follows the data source
            // and unknown fields drop out; source [A,B,C] with selection [C,X,A] gives [A,C].
            _selectedLabels = GetDataSource().Where(ds => _selectedLabels.Any(sl => sl.Field == ds.Field)).ToList();
            await LabelsChanged.InvokeAsync(_selectedLabels.ToArray()).ConfigureAwait(false);
        }
    }
}
