using System.Linq;

namespace EvraRen.SSG.Sw
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Extensions for decision trees
    /// </summary>
    public static class TreeNodeExtensions
    {
        /// <summary>
        /// Delegate for an action to perform on a tree node.
        /// </summary>
        /// <param name="level">Level at which the node exists in the tree.</param>
        /// <param name="node">Node that the action will be performed on.</param>
        public delegate void TreeNodeActionDelegate(int level, ITreeNode node);

        /// <summary>
        /// Runs a pre-order traversal on a tree, performing an <paramref name="action"/> on each node
        /// as it is visited.
        /// </summary>
        /// <param name="rootNode">Root node of the tree.</param>
        /// <param name="action">Delegate to use for performing an operation on each node in the tree.</param>
        /// <exception cref="ArgumentNullException"><paramref name="rootNode"/> is <b>null</b>.<br />-or-<br />
        /// <paramref name="action"/> is <b>null</b>.</exception>
        public static void RunPreOrderTraversal(this IDecisionTreeNode rootNode, TreeNodeActionDelegate action)
        {
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // The whole traversal is collected before any action runs, so the action sees a fixed
            // list and changes made to the tree during the walk do not alter which nodes are
            // visited.
            foreach (var x in GetPreOrderTraversal(rootNode))
            {
                action(x.Level, x.Node);
            }
        }

        /// <summary>
        /// Runs a pre-order traversal on a tree, collecting each node as it is visited.
        /// </summary>
        /// <param name="rootNode">Root node of the tree.</param>
        /// <exception cref="ArgumentNullException"><paramref name="rootNode"/> is <b>null</b>.</exception>
        /// <returns>The list of nodes, in the order in which they were encountered during search.</returns>
        public static List<TreeNodeInfo> GetPreOrderTraversal(this IDecisionTreeNode rootNode)
        {
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode");
            }

            var list = new List<TreeNodeInfo>();
            // The root is always recorded at level 0.
            GetPreOrderTraversalForSubTree(0, rootNode, list);
            return list;
        }

        /// <summary>
        /// Recursively processes a pre-order traversal of a sub-tree.
        /// </summary>
        /// <param name="level">Level of the node being passed to the routine.</param>
        /// <param name="node">Node in the tree to search.</param>
        /// <param name="list">List to collect results.</param>
        /// <exception cref="ArgumentException"><paramref name="level"/> must be greater or equal zero.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="node"/> is <b>null</b>.<br />-or-<br />
        /// <paramref name="list"/> is <b>null</b>.</exception>
        private static void GetPreOrderTraversalForSubTree(
            int level, IDecisionTreeNode node, ICollection<TreeNodeInfo> list)
        {
            // Callers here only pass 0 or a parent's level plus one, so this rejects direct misuse
            // only.
            if (level < 0)
            {
                throw new ArgumentException(@"Level must be greater or equal zero.");
            }

            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
                
            // Process the root node
            list.Add(new TreeNodeInfo(
                level,
                node));

            // Process sub-nodes of children
            foreach (object choice in node.GetChoices())
            {
                // Get the choice
                ITreeNode childNode = node.GetDecision(choice);
                
                // Item may or may not be a decision node
                IDecisionTreeNode decisionNode = childNode as IDecisionTreeNode;

                // Item was a decision node...
                if (decisionNode != null)
                {
                    // A node is added before any of its children, which gives pre-order. Each
                    // decision child adds one level of recursion, so the call depth equals the
                    // depth of the tree. Siblings follow the order the parent returns its choices
                    // in.
                    GetPreOrderTraversalForSubTree(
                        level + 1,
                        decisionNode,
                        list);
                }

                // And if not, item was a result node, so add it.
                else
                {
                    // Any child that is not a decision node is treated as a leaf. It is recorded
                    // one level below its parent and nothing beneath it is visited.
                    list.Add(new TreeNodeInfo(level + 1, childNode));
                }
            }
        }

        /// <summary>
        /// Gets the path to a node.
        /// </summary>
        /// <returns>Path containing the ancestral line from the root ancestor down to the the node.</returns>
        public static ITreeNode[] GetPathToNode(this ITreeNode targetNode)
        {
            // The target is pushed first and the root last. Stack.ToArray returns items in pop
            // order, so the array runs from the root down to the target, for example [root, child,
            // leaf]. A node without a parent yields a one-element array holding only itself.
            if (targetNode == null)
            {
                throw new ArgumentNullException("targetNode");
            }

            // Stack to track result.
            Stack<ITreeNode> stack = new Stack<ITreeNode>();

            // Push targetNode onto the stack.
            stack.Push(targetNode);

            // Climb the node tree so long as we have parents.
            while (targetNode.Parent != null)
            {
                // Move up the tree.
                targetNode = targetNode.Parent;

                // Push the node onto the path.
                stack.Push(targetNode);
            }

            // Return path.
            return stack.ToArray();
        }

        /// <summary>
        /// Prefixes the suffix with the choice that leads to this node. For example, a node reached
        /// through choice "A" gives "A -&gt; " followed by the suffix.
        /// </summary>
        public static string GetNodeDescription(this ITreeNode node, string suffix)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            if (suffix == null)
            {
                throw new ArgumentNullException("suffix");
            }

            IDecisionTreeNode parent = node.Parent;

            // Only a node with no parent is labelled as the root.
            if (parent == null)
            {
                return "Root -> " + suffix;
            }

            object result;

            if (parent.TryGetChoiceForDecision(node, out result))
            {
                return result + " -> " + suffix;
            }

            // This label is used when the parent holds no choice that maps to this exact node.
            return "Unknown Decision -> " + suffix;
        }
    }
}
