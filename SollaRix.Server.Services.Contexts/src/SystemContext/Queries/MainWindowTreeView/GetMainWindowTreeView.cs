/*
 * Answers the main window tree request by reading the one tree read model and returning it with
 * every level sorted. SortTreeView walks the tree recursively, reorders each sibling list through
 * SortTreeViewItems, and then descends into each item's SubItems. The sort key for a list is
 * chosen by the runtime type of that list's first item. The sorted lists are assigned back onto
 * the object the reader returned.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.MainWindowTreeView
{
    public class GetMainWindowTreeView : IHandleSingleQuery<GetNoSingleQuery, Queries.MainWindowTreeView.MainWindowTreeView>
    {
        private readonly IReadModelReader<MainWindowTreeView> _reader;

        public GetMainWindowTreeView(IReadModelReader<MainWindowTreeView> reader)
        {
            _reader = reader;
        }

        public Task<MainWindowTreeView> HandleAsync(GetNoSingleQuery query, CancellationToken token)
        {
            // There is one tree view read model; until its tree is created (an empty database)
            // the tree is answered empty. Several still throw.
            MainWindowTreeView mainWindowTreeView = _reader.Get().SingleOrDefault() ?? new MainWindowTreeView(Guid.Empty, 0);

            mainWindowTreeView.MainWindowTreeViewItems = SortTreeView(mainWindowTreeView.MainWindowTreeViewItems);

            return Task.FromResult(mainWindowTreeView);
        }

        /// <summary>
        /// An empty list is returned unchanged. Otherwise the list is replaced by a sorted copy,
        /// and the method calls itself on each child's SubItems, so recursion goes as deep as the
        /// tree.
        /// </summary>
        private IList<IMainWindowTreeViewItem> SortTreeView(IList<IMainWindowTreeViewItem> treeViewItems)
        {
            if (!treeViewItems.Any())
            {
                return treeViewItems;
            }

            treeViewItems = SortTreeViewItems(treeViewItems);

            foreach (var mainWindowTreeViewItem in treeViewItems)
            {
                mainWindowTreeViewItem.SubItems = SortTreeView(mainWindowTreeViewItem.SubItems);
            }

            return treeViewItems;
        }

        private IList<IMainWindowTreeViewItem> SortTreeViewItems(IList<IMainWindowTreeViewItem> items)
        {
            if (!items.Any())
            {
                return items;
            }

            // Only the first item's type picks the case, and the cases are tested top to bottom.
            // In each typed case, OfType keeps only items of the matched type in the result.
            switch (items.First())
            {
                case ExperimentTreeViewItem:
                    // Experiments are listed newest first by Created.
                    return items.OfType<ExperimentTreeViewItem>().OrderByDescending(item => item.Created).OfType<IMainWindowTreeViewItem>().ToList();
                case ComposerInExperimentTreeViewItem:
                    // Composers inside an experiment follow PositionInList ascending, with no
                    // tie-breaker.
                    return items.OfType<ComposerInExperimentTreeViewItem>().OrderBy(item => item.PositionInList).OfType<IMainWindowTreeViewItem>().ToList();
                case MainWindowTreeViewItem:
                    // Ties on PositionInList fall back to Name. For example, two items at position
                    // 0 named B and A come out as A, then B.
                    return items.OfType<MainWindowTreeViewItem>().OrderBy(item => item.PositionInList).ThenBy(item => item.Name).OfType<IMainWindowTreeViewItem>().ToList();
                default:
                    // Any other item type is ordered by Name alone, and every item is kept.
                    return items.OrderBy(item => item.Name).ToList();
            }
        }
    }
}
