/*
 * Checks DataSourceTreeHelper.HideAndShowIfSlotExists on a small tree. A node stays visible when
 * it or a node below it holds a slot; every other node is hidden, including a whole group whose
 * cells have none.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>Rules of the data view screens that need no browser: which data source tree rows show.</summary>
public class DataViewRulesTests
{
    /// <summary>
    /// Each node gets a fresh id; only the name, children and Slot differ between the test's nodes.
    /// </summary>
    private static GenericTreeItem Node(string name, params GenericTreeItem[] children) =>
        new(Guid.NewGuid(), name, null, new ExperimentPayload(null!), children);

    [Fact]
    public void Viewer_tree_hides_rows_without_a_slot_below_them_and_keeps_the_path_to_each_slot()
    {
        var withSlot = Node("cell 1");
        withSlot.Slot = new DataViewSlotDto { Name = "cell 1", ScriptExecution = null!, Style = null!, SlotId = Guid.NewGuid() };
        var withoutSlot = Node("cell 2");
        var emptyGroup = Node("group 2", Node("cell 3"));
        // Only cell 1 has a slot, so only the path experiment, group 1, cell 1 may stay visible.
        var root = Node("experiment", Node("group 1", withSlot, withoutSlot), emptyGroup);

        DataSourceTreeHelper.HideAndShowIfSlotExists(root);

        Assert.True(root.IsVisible);
        Assert.True(root.Children[0].IsVisible);
        Assert.True(withSlot.IsVisible);
        Assert.False(withoutSlot.IsVisible);
        Assert.False(emptyGroup.IsVisible);
        Assert.False(emptyGroup.Children[0].IsVisible);
    }
}
