/*
 * Renders a dropdown that suggests chart templates as the user types and lets them pick one,
 * optionally, by its Guid; the component's render tree is built by hand. Each suggestion request
 * fetches the MultiCell templates from the backend API and filters them locally by name against
 * the typed text. A separate resolver fetches one template by Id, so a value that is already set
 * can be shown by its name. A selection is stored in ChartTemplateId and then raised through
 * ChartTemplateIdChanged, which lets a parent bind the value both ways.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.Utils.Common.Extensions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.Domain.Measurements.Contract.Templates;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceGridSelection
{
    public class ChartTemplateSelectionDropdown : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's render-tree diffing can match this
            // component and its parameters across renders.
            builder.OpenComponent<HxAutosuggest<ChartsTemplateDto, Guid?>>(0);
            builder.AddComponentParameter(1, "Placeholder", "Default Template");
            builder.AddComponentParameter(2, "Label", "Select optional template");
            builder.AddComponentParameter(3, "DataProvider", new AutosuggestDataProviderDelegate<ChartsTemplateDto>(ProvideFileSuggestionsAsync));
            // A minimum length of zero lets suggestions be requested with empty input, so the
            // whole template list can appear before anything is typed.
            builder.AddComponentParameter(4, "MinimumLength", (int?)0);
            builder.AddComponentParameter(5, "ValueSelector", new Func<ChartsTemplateDto, Guid?>(f => f?.Id));
            builder.AddComponentParameter(6, "TextSelector", new Func<ChartsTemplateDto, string>(f => f?.Name ?? string.Empty));
            builder.AddComponentParameter(7, "ItemFromValueResolver", new Func<Guid?, Task<ChartsTemplateDto?>>(ResolveFileAutosuggestionItemFromValueAsync));
            builder.AddComponentParameter(8, "Value", ChartTemplateId);
            // The property is set before the callback is raised, so ChartTemplateIdChanged
            // receives the newly chosen value.
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value =>
            {
                ChartTemplateId = value;
                OnStateChangedAsync();
            }));
            // ValueExpression names the bound property for Blazor forms and validation, which
            // bound inputs expect alongside Value and ValueChanged.
            builder.AddComponentParameter(10, "ValueExpression", (Expression<Func<Guid?>>)(() => ChartTemplateId));
            builder.AddAttribute(11, "EmptyTemplate", (RenderFragment)(emptyBuilder =>
            {
                emptyBuilder.AddMarkupContent(12, "<span class=\"p-2\">Couldn't find any templates</span>");
            }));
            builder.CloseComponent();
        }

        private async Task<AutosuggestDataProviderResult<ChartsTemplateDto>> ProvideFileSuggestionsAsync(AutosuggestDataProviderRequest request)
        {
            // The query is sent on every suggestion request and does not carry the typed text;
            // matching by name happens in memory below. A null result or null Items gives an empty
            // list, which shows EmptyTemplate.
            var result = await this.Api.SendQueryAsync(new ListChartsTemplatesQuery { TypeFilter = DataViewTypeDto.MultiCell }).ConfigureAwait(false);

            return new AutosuggestDataProviderResult<ChartsTemplateDto>
            {
                Data = (result?.Items?.AsEnumerable() ?? Array.Empty<ChartsTemplateDto>()).Where(i => i.Name.Like(request.UserInput))
            };
        }

        private async Task<ChartsTemplateDto?> ResolveFileAutosuggestionItemFromValueAsync(Guid? arg)
        {
            // With no selection there is nothing to display, so no query is sent.
            if (arg == null)
            {
                return null;
            }

            return await this.Api.SendQueryAsync(new GetChartTemplatesQuery
                {
                    ChartTemplateId = arg.Value
                })
                .ConfigureAwait(false);
        }


        [Inject] GenericApi Api { get; set; }
        [EditorRequired, Parameter] public required Guid? ChartTemplateId { get; set; }
        [Parameter] public EventCallback<Guid?> ChartTemplateIdChanged { get; set; }

        private void OnStateChangedAsync()
        {
            ChartTemplateIdChanged.InvokeAsync(ChartTemplateId);
        }
    }
}
