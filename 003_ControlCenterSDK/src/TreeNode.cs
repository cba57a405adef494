/*
 * Holds a name fixed at construction and a list of child nodes; callers build the tree by adding
 * to the live list that GetChildren returns.
 */
using System.Collections.Generic;

internal sealed class TreeNode
{
    private string name;

    private readonly List<TreeNode> children = new List<TreeNode>();

    public TreeNode(string name)
    {
        SetName(name);
    }

    public string GetName()
    {
        return name;
    }

    private void SetName(string value)
    {
        name = value;
    }

    public List<TreeNode> GetChildren()
    {
        return children;
    }
}
