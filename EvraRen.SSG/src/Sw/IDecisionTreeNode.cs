/*
 * Tree node that maps each offered choice to a child node and back.
 */
using System.Collections.Generic;

namespace EvraRen.SSG.Sw
{
    public interface IDecisionTreeNode : ITreeNode
    {
        ITreeNode GetDecision(object choice);

        IEnumerable<object> GetChoices();

        bool TryGetChoiceForDecision(ITreeNode decision, out object choice);
    }
}
