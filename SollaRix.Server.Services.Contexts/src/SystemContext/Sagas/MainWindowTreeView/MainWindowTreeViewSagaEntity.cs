/*
 * Saga state for the main window tree that keeps tree items in separate lists, one per concrete
 * item class, rather than as one nested tree. Each list starts empty, so the saga can add to it
 * without a null check.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.SystemContext.Sagas.MainWindowTreeView
{
    public class MainWindowTreeViewSagaEntity : ResponseBase
    {
        public MainWindowTreeViewSagaEntity(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {

        }

        public IList<ExperimentTreeViewItem> ExperimentTreeViewItems { get; set; } = new List<ExperimentTreeViewItem>();

        public IList<CellGroupTreeViewItem> CellGroupTreeViewItems { get; set; } = new List<CellGroupTreeViewItem>();

        public IList<TestCellInExperimentTreeViewItem> TestCellInExperimentTreeViewItems { get; set; } = new List<TestCellInExperimentTreeViewItem>();

        public IList<DeviceTreeViewItem> DeviceTreeViewItems { get; set; } = new List<DeviceTreeViewItem>();

        public IList<ComposerTreeViewItem> ComposerTreeViewItems { get; set; } = new List<ComposerTreeViewItem>();

        public IList<ComposerInExperimentTreeViewItem> ComposerInExperimentTreeViewItems { get; set; } = new List<ComposerInExperimentTreeViewItem>();

        /// <summary>
        /// Same element type as ComposerInExperimentTreeViewItems, but a separate list, so adding
        /// to one does not change the other.
        /// </summary>
        public IList<ComposerInExperimentTreeViewItem> ComposerInExperimentTreeViewItemsPerCellGroup { get; set; } = new List<ComposerInExperimentTreeViewItem>();

        public IList<TestCellTreeViewItem> TestCellTreeViewItems { get; set; } = new List<TestCellTreeViewItem>();
    }
}
