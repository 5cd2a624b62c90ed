/*
 * Builds a decision tree that maps answers about a hardware system to the set of software modules
 * it needs. The root branches on HwSystemType, and each subtree asks about time designation and
 * then, on some paths, about area and distance. AddResult ends a path with an SwModule flag
 * combination, and AddDecision attaches a child node that is asked next. Build creates a new tree
 * on every call, so no nodes are shared between callers.
 */
#region Using Directives

using EvraRen.Utilities;

using System.ComponentModel;

#endregion

namespace EvraRen.SSG.Sw
{
    [ImmutableObject(true)]
    internal static class ModuleConfigurator
    {
        #region Methods: Public

        /// <summary>
        /// At every level the None answer maps to SwModule.None, so a missing choice anywhere
        /// yields no modules.
        /// </summary>
        public static IDecisionTreeNode Build()
        {
            var systemTypeNode = new DecisionTreeNode<HwSystemType>();
            systemTypeNode.AddResult(HwSystemType.None, SwModule.None);

            systemTypeNode.AddDecision(HwSystemType.Mevix, CreateMevixNodes());
            systemTypeNode.AddDecision(HwSystemType.SingleMcrBfly, CreateSingleMcrBflyNodes());
            systemTypeNode.AddDecision(HwSystemType.CombinedMcrBfly, CreateCombinedMcrBflyNodes());

            return systemTypeNode;
        }

        #endregion

        #region Methods: Private

        /// <summary>
        /// In the Mevix branch, real-time is a leaf giving only Mevix, while post-process goes on
        /// to ask the area size.
        /// </summary>
        private static ITreeNode CreateMevixNodes()
        {
            var systemTimeNode = new DecisionTreeNode<SystemTimeDesignation>();
            systemTimeNode.AddResult(SystemTimeDesignation.None, SwModule.None);
            systemTimeNode.AddResult(SystemTimeDesignation.RealTime, SwModule.Mevix);

            var systemAreaSizeNode = new DecisionTreeNode<SystemAreaDesignation>();
            systemAreaSizeNode.AddResult(SystemAreaDesignation.None, SwModule.None);
            // Line adds MevixPp and full field adds MevixFf on top, so Mevix, PostProcess,
            // FullField yields Mevix|MevixPp|MevixFf.
            systemAreaSizeNode.AddResult(SystemAreaDesignation.Line, SwModule.Mevix | SwModule.MevixPp);
            systemAreaSizeNode.AddResult(SystemAreaDesignation.FullField, SwModule.Mevix | SwModule.MevixPp | SwModule.MevixFf);

            systemTimeNode.AddDecision(SystemTimeDesignation.PostProcess, systemAreaSizeNode);

            return systemTimeNode;
        }

        /// <summary>
        /// For a single butterfly system, real-time asks the distance directly, while post-process
        /// asks the area first and then the distance.
        /// </summary>
        private static ITreeNode CreateSingleMcrBflyNodes()
        {
            var systemTimeNode = new DecisionTreeNode<SystemTimeDesignation>();
            systemTimeNode.AddResult(SystemTimeDesignation.None, SwModule.None);

            // The distance answer picks the measuring module: Length gives MercuryL, Width gives
            // MercuryT and both together give MercuryLt.
            var realTimeNode = new DecisionTreeNode<SystemDistanceDesignation>();
            realTimeNode.AddResult(SystemDistanceDesignation.None, SwModule.None);
            realTimeNode.AddResult(SystemDistanceDesignation.Length, SwModule.MercuryL);
            realTimeNode.AddResult(SystemDistanceDesignation.Width, SwModule.MercuryT);
            realTimeNode.AddResult(SystemDistanceDesignation.LengthAndWidth, SwModule.MercuryLt);
            systemTimeNode.AddDecision(SystemTimeDesignation.RealTime, realTimeNode);

            // A line area keeps the same distance mapping as real-time but adds MercuryEnter to
            // each result.
            var enterModuleNode = new DecisionTreeNode<SystemDistanceDesignation>();
            enterModuleNode.AddResult(SystemDistanceDesignation.None, SwModule.None);
            enterModuleNode.AddResult(SystemDistanceDesignation.Length, SwModule.MercuryL | SwModule.MercuryEnter);
            enterModuleNode.AddResult(SystemDistanceDesignation.Width, SwModule.MercuryT | SwModule.MercuryEnter);
            enterModuleNode.AddResult(SystemDistanceDesignation.LengthAndWidth, SwModule.MercuryLt | SwModule.MercuryEnter);

            // A full-field area adds both MercuryEnter and MercuryFullField, so PostProcess,
            // FullField, Width yields MercuryT|MercuryEnter|MercuryFullField.
            var ffModuleNode = new DecisionTreeNode<SystemDistanceDesignation>();
            ffModuleNode.AddResult(SystemDistanceDesignation.None, SwModule.None);
            ffModuleNode.AddResult(SystemDistanceDesignation.Length, SwModule.MercuryL | SwModule.MercuryEnter | SwModule.MercuryFullField);
            ffModuleNode.AddResult(SystemDistanceDesignation.Width, SwModule.MercuryT | SwModule.MercuryEnter | SwModule.MercuryFullField);
            ffModuleNode.AddResult(SystemDistanceDesignation.LengthAndWidth, SwModule.MercuryLt | SwModule.MercuryEnter | SwModule.MercuryFullField);

            // This area node holds decisions instead of results, which is why the distance is
            // asked after the area on the post-process path.
            var systemAreaSizeNode = new DecisionTreeNode<SystemAreaDesignation>();
            systemAreaSizeNode.AddResult(SystemAreaDesignation.None, SwModule.None);
            systemAreaSizeNode.AddDecision(SystemAreaDesignation.Line, enterModuleNode);
            systemAreaSizeNode.AddDecision(SystemAreaDesignation.FullField, ffModuleNode);

            systemTimeNode.AddDecision(SystemTimeDesignation.PostProcess, systemAreaSizeNode);

            return systemTimeNode;
        }

        /// <summary>
        /// Combined systems are never asked for distance. Every non-None result includes EvraRen
        /// and MercuryPlus. Post-processing adds the same area modules as the single butterfly
        /// branch.
        /// </summary>
        private static ITreeNode CreateCombinedMcrBflyNodes()
        {
            var decisionTreeNodeStillRT = new DecisionTreeNode<SystemTimeDesignation>();
            decisionTreeNodeStillRT.AddResult(SystemTimeDesignation.None, SwModule.None);
            // Real-time ends here without asking area, giving only the two base modules.
            decisionTreeNodeStillRT.AddResult(SystemTimeDesignation.RealTime, SwModule.EvraRen | SwModule.MercuryPlus);

            var stillRtAreaSizeNodes =
                new DecisionTreeNode<SystemAreaDesignation>();
            stillRtAreaSizeNodes.AddResult(SystemAreaDesignation.None, SwModule.None);
            // Line area adds MercuryEnter to the base pair, and full field further adds
            // MercuryFullField.
            stillRtAreaSizeNodes.AddResult(
                SystemAreaDesignation.Line,
                SwModule.EvraRen | SwModule.MercuryEnter | SwModule.MercuryPlus);
            stillRtAreaSizeNodes.AddResult(
                SystemAreaDesignation.FullField,
                SwModule.EvraRen | SwModule.MercuryEnter | SwModule.MercuryPlus | SwModule.MercuryFullField);

            decisionTreeNodeStillRT.AddDecision(SystemTimeDesignation.PostProcess, stillRtAreaSizeNodes);

            return decisionTreeNodeStillRT;
        }

        #endregion
    }
}
