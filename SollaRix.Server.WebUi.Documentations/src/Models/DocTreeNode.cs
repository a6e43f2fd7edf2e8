/*
 * Documentation tree node that can find the chain of nodes leading to a given path. Equality and
 * hashing use only Title, Path and IsDirectory.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.WebUi.Documentations.Models;

public record DocTreeNode
{
    public string Title { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public bool IsDirectory { get; set; }
    public IReadOnlyCollection<DocTreeNode> Children { get; set; } = [];

    /// <summary>
    /// A blank or unmatched path gives an empty list. Otherwise the list runs from this node down
    /// to the match.
    /// </summary>
    public List<DocTreeNode> GetPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return [];
        List<DocTreeNode> nodes = [];
        if (this.ThisOrChildHasPath(path, nodes))
            return nodes;

        else
            return [];
    }

    public bool ThisOrChildHasPath(string path, List<DocTreeNode> pathNodes)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;
        if (this.Path == path)
        {
            pathNodes.Add(this);
            return true;
        }

        // The search is depth-first in child order, so the first match wins. A branch that fails
        // adds nothing to the list.
        foreach (DocTreeNode child in this.Children)
        {
            if (child.ThisOrChildHasPath(path, pathNodes))
            {
                // Inserting at the front while the recursion unwinds keeps the list in root-first
                // order. For example, root → guide → intro yields [root, guide, intro].
                pathNodes.Insert(0, this);
                return true;
            }
        }

        return false;
    }

    public virtual bool Equals(DocTreeNode other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(this, other))
            return true;

        // Children are ignored, so nodes with different subtrees compare equal.
        return this.Title == other.Title && this.Path == other.Path && this.IsDirectory == other.IsDirectory;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(this.Title, this.Path, this.IsDirectory);
    }
}
