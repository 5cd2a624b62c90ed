/*
 * Tree node whose parent, when present, is always a decision node.
 */
namespace EvraRen.SSG.Sw
{
    public interface ITreeNode
    {
        IDecisionTreeNode Parent { get; set; }
    }
}
