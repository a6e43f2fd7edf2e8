/*
 * Builds a four-level tree (experiment, cell group, script, test cell) from experiment DTOs, then
 * annotates it against a data view. UpdateTree links execution leaves to their slot and resolved
 * slot. CalculateSlotIds gathers the resolved slot ids under each node. HideAndShowIfSlotExists
 * sets visibility from the Slot values that UpdateTree assigns.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

public class DataSourceTreeHelper
{
    public static void UpdateTree(GenericTreeItem item, DataViewDto dataView)
    {
        // Only execution leaves get Slot and ResolvedSlot set. When no slot matches the execution,
        // Slot becomes null and the resolved-slot lookup compares against a null id.
        if (item.Payload is GenericTreeItemExecutionPayload p)
        {
            item.Slot = dataView.Slots
                .FirstOrDefault(i => i.ScriptExecution?.ScriptExecutionId == p.Execution.ScriptExecutionId);
            item.ResolvedSlot = dataView.ResolvedSlots
                .FirstOrDefault(i => i.SlotId == item.Slot?.SlotId);
        }

        foreach (var t in item.Children) UpdateTree(t, dataView);
    }

    public static GenericTreeItem ToTreeItem(ExperimentDto experiment)
    {
        return new GenericTreeItem(
            experiment.Id,
            experiment.Name,
            FontAwesomeIcon.Flask,
            new ExperimentPayload(experiment),
            experiment.Groups.Select(group => ToTreeItem(experiment, group)).ToArray());
    }

    public static void CalculateSlotIds(GenericTreeItem item, DataViewDto dataView)
    {
        // A node that already has ids is skipped together with its whole subtree, because the
        // return comes before the recursion. A node whose result was empty is recomputed on the
        // next call.
        if (item.SlotIds.Length > 0) return;
        // Each level narrows the filter further: experiment id, then also cell group id, then also
        // script id. Execution leaves match on the execution id alone.
        if (item.Payload is ExperimentPayload exp)
            item.SlotIds =
                dataView.ResolvedSlots.Where(r => r.ScriptExecution.Experiment.ExperimentId == exp.Experiment.Id)
                    .Select(i => i.SlotId).ToArray();
        else if (item.Payload is ExperimentCellGroupPayload group)
            item.SlotIds =
                dataView.ResolvedSlots.Where(r => r.ScriptExecution.Experiment.ExperimentId == group.Experiment.Id)
                    .Where(r => r.ScriptExecution.Experiment.ExperimentCellGroupId == group.CellGroup.Id)
                    .Select(i => i.SlotId).ToArray();
        else if (item.Payload is ExperimentScriptPayload scriptPayload)
            item.SlotIds =
                dataView.ResolvedSlots.Where(r => r.ScriptExecution.Experiment.ExperimentId == scriptPayload.Experiment.Id)
                    .Where(r => r.ScriptExecution.Experiment.ExperimentCellGroupId == scriptPayload.CellGroup.Id)
                    .Where(r => r.ScriptExecution.Script.ScriptId == scriptPayload.Script.Id)
                    .Select(i => i.SlotId).ToArray();
        else if (item.Payload is GenericTreeItemExecutionPayload execution)
            item.SlotIds = dataView.ResolvedSlots.Where(r => r.ScriptExecution.Id == execution.Execution.ScriptExecutionId)
                .Select(i => i.SlotId).ToArray();
        foreach (var w in item.Children) CalculateSlotIds(w, dataView);
    }

    public static GenericTreeItem ToTreeItem(ExperimentDto experiment, ExperimentCellGroupDto group)
    {
        return new GenericTreeItem(
            group.Id,
            group.Name,
            FontAwesomeIcon.Folder,
            new ExperimentCellGroupPayload(experiment, group),
            group.Scripts.Select(script => ToTreeItem(experiment, group, script)).ToArray());
    }

    public static GenericTreeItem ToTreeItem(ExperimentDto experiment, ExperimentCellGroupDto group,
        ExperimentScriptDto script)
    {
        return new GenericTreeItem(
            script.Id,
            script.ScriptName,
            FontAwesomeIcon.Scroll,
            new ExperimentScriptPayload(experiment, group, script),
            group.Cells.Where(i => i.Executions.Any(k => k.Script.Id == script.Id))
                .Select(c => ToTreeItem(c, script))
                .ToArray());
    }

    public static GenericTreeItem ToTreeItem(ExperimentTestCellDto e, ExperimentScriptDto script)
    {
        // If a cell has several executions of the script, only the first one is used.
        var execution = e.Executions.First(ee => ee.Script.Id == script.Id);
        return new GenericTreeItem(
            e.TestCellId,
            e.ToTestCellReferenceString(),
            FontAwesomeIcon.ChartLine,
            new GenericTreeItemExecutionPayload(e, script, execution),
            []);
    }

    public static void HideAndShowIfSlotExists(GenericTreeItem item)
    {
        // The returned flag is discarded; only the IsVisible values set on the way matter.
        DoChildrenHaveAnAssignedSlot(item);
    }

    private static bool DoChildrenHaveAnAssignedSlot(GenericTreeItem item)
    {
        // Count enumerates every child rather than stopping at the first true, so each node's
        // IsVisible is set, children before parents. For example, in a group with two scripts
        // where only one has a leaf with a Slot, that script and the group stay visible and the
        // other script is hidden.
        var childrenHasSlot = item.Children.Select(DoChildrenHaveAnAssignedSlot).Count(i => i);
        var hasSlot = item.Slot != null || childrenHasSlot > 0;
        item.IsVisible = hasSlot;
        return hasSlot;
    }
}
