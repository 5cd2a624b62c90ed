using System;

namespace EvraRen.SSG.Sw
{
    /// <summary>
    /// Info for the level at which a <see cref="ITreeNode"/> exists in a tree.
    /// </summary>
    [System.ComponentModel.ImmutableObject(true)]
    public class TreeNodeInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNodeInfo"/> class , and pairs
        /// the <paramref name="node"/> with the <paramref name="level"/> at which it is to
        /// exist in the tree.
        /// </summary>
        /// <param name="level">Level of the specified <paramref name="node"/>.</param>
        /// <param name="node">Node to be paired with <paramref name="level"/>.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="level"/> must be greater or equal zero.</exception>
        public TreeNodeInfo(int level, ITreeNode node)
        {
            // A result node is recorded the same way as a decision node, so both kinds share this
            // pairing and neither may be null.
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // The root sits at level 0 and each step down adds one, so a negative level cannot
            // occur in a tree.
            if (level < 0)
            {
                throw new ArgumentOutOfRangeException("level");
            }

            this.Level = level;
            this.Node = node;
        }

        /// <summary>
        /// Gets the level of the <see cref="Node"/> within the tree.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Gets the node paired with the <see cref="Level"/>.
        /// </summary>
        public ITreeNode Node { get; private set; }

        public override string ToString()
        {
            // For example, a node at depth 1 prints as "[1: " followed by that node's own
            // description and "]".
            return string.Format("[{0}: {1}]", this.Level, this.Node);
        }
    }
}
