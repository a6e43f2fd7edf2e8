/*
 * A Blazor component that applies one change to every slot in its Slots array and then passes that
 * same array back through SlotsChanged, so a parent bound to Slots receives the update.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using System.ComponentModel.DataAnnotations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

public partial class MultiDataSourceStyleSelector : ComponentBase
{
  [Parameter]
  public required DataViewDto DataView { get; set; }

  [Parameter]
  public required ResolvedDataViewSlotDto[] Slots { get; set; }

  [Parameter]
  public EventCallback<ResolvedDataViewSlotDto[]> SlotsChanged { get; set; }
  
  [Parameter]
  public bool HasBorder { get; set; } = true;

  /// <summary>
  /// The action is called on each element of Slots in array order. The array itself is never
  /// replaced, so an empty array raises only the notification.
  /// </summary>
  private async Task ApplyToAllAsync(Action<ResolvedDataViewSlotDto> action)
  {
    foreach (var slot in Slots)
    {
      action(slot);
    }
    // Raised once after the loop instead of once per slot, so the parent is updated a single time
    // for the whole batch.
    await OnStateChangedAsync();
  }

  private async Task OnStateChangedAsync()
  {
    await SlotsChanged.InvokeAsync(Slots).ConfigureAwait(false);
  }
}
