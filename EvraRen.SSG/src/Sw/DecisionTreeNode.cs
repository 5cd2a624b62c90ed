namespace EvraRen.SSG.Sw
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Utilities;

    /// <summary>
    /// Represents a node in a decision tree, that has one or more independent decisions
    /// for how to proceed with an algorithm.
    /// </summary>
    /// <typeparam name="T">Type that will be placed inside the node's decision results.</typeparam>
    /// <remarks><para>
    /// Typically you would make this decision node the terminal or intermediate node in a subtree leaf.
    /// This kind of structure forms a decision tree which can be used to traverse options in a state
    /// machine.
    /// </para></remarks>
    public class DecisionTreeNode<T> : IDecisionTreeNode, ITreeNode
    {
        /// <summary>
        /// Backing dictionary that holds the decision pairs for this node.
        /// </summary>
        readonly Dictionary<T, ITreeNode> _decisions = new Dictionary<T, ITreeNode>();

        /// <summary>
        /// This non-generic entry lets the traversal walk nodes without knowing T. A choice of
        /// another type fails at the cast. Null is rejected first, so a value-type T is never
        /// unboxed from null.
        /// </summary>
        ITreeNode IDecisionTreeNode.GetDecision(object choice)
        {
            if (choice == null)
            {
                throw new ArgumentNullException("choice");
            }
            return GetDecision((T)choice);
        }

        IEnumerable<object> IDecisionTreeNode.GetChoices()
        {
            // Value-type choices are boxed here. Their order is the key order of the backing
            // dictionary.
            return GetChoices().Cast<object>();
        }

        bool IDecisionTreeNode.TryGetChoiceForDecision(ITreeNode decision, out object choice)
        {
            T getChoice;
            if (TryGetChoiceForDecision(decision, out getChoice))
            {
                choice = getChoice;
                return true;
            }
            choice = null;
            return false;
        }

        /// <summary>
        /// Only AddDecision sets this, after all of its checks have passed. A node added as a
        /// decision keeps its parent from then on.
        /// </summary>
        IDecisionTreeNode ITreeNode.Parent { get; set; }

        /// <summary>
        /// Associates a decision with a choice for this node.
        /// </summary>
        /// <param name="choice">Choice to associate the decision with.</param>
        /// <param name="decision">Result or node to return for the specified <paramref name="choice"/>.</param>
        /// <returns>This object, to allow further decisions to be chained.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="choice"/> is <b>null</b>.<br />-or-<br />
        /// <paramref name="decision"/> is <b>null</b>.</exception>
        /// <exception cref="InvalidOperationException"><paramref name="decision"/> has already been registered. 
        /// <br />-or-<br />
        /// <paramref name="choice"/> has already been registered.
        /// <br />-or-<br />
        /// Tree node being appended must have at least two choices.</exception>
        public DecisionTreeNode<T> AddDecision(T choice, ITreeNode decision)
        {
            
            if (choice == null)
            {
                throw new ArgumentNullException("choice");
            }

            if (decision == null)
            {
                throw new ArgumentNullException("decision");
            }

            // A node may hang under only one parent, so each node has a single path to the root.
            if (decision.Parent != null)
            {
                throw new InvalidOperationException(
                    decision + ": Decision already belongs to a different part of the tree.");
            }

            var dt = decision as IDecisionTreeNode;
            // A child decision node must already hold at least two choices when it is attached, so
            // subtrees are filled before they are added. This node itself is not checked.
            if (dt != null && dt.GetChoices().Count() < 2)
            {
                throw new InvalidOperationException(
                    decision + ": Choice node being appended is not correctly constructed: Must be at least two choices.");
            }

            // Each choice maps to exactly one child.
            if (_decisions.ContainsKey(choice))
            {
                throw new InvalidOperationException("Specified choice '" + choice + "'  has already been registered.");
            }

            T tfc;
            if (TryGetChoiceForDecision(decision, out tfc))
            {
                throw new InvalidOperationException("Specified decision '" + choice + "'  has already been registered.");
            }

            // The parent is assigned only after every check has passed, so a rejected add leaves
            // both nodes unchanged.
            decision.Parent = this;
            _decisions.Add(choice, decision);
            return this;
        }

        /// <summary>
        /// Associates a result with a choice for this node.
        /// </summary>
        /// <typeparam name="TResult">Return type of the result to add.</typeparam>
        /// <param name="choice">Choice to associate the result with.</param>
        /// <param name="result">Result to return for the specified <paramref name="choice"/>.</param>
        /// <returns>This object, to allow further choices to be chained.</returns>
        /// <exception cref="InvalidOperationException"> <paramref name="result"/> cannot be a tree node.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="choice"/> is <b>null</b>.<br />-or-<br />
        /// <paramref name="result"/> is <b>null</b>.</exception>
        public DecisionTreeNode<T> AddResult<TResult>(T choice, TResult result)
        {
            if (choice == null)
            {
                throw new ArgumentNullException("choice");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            var tn = result as ITreeNode;
            if (tn != null)
            {
                throw new InvalidOperationException("Result cannot be a tree node: " + tn);
            }
            
            // The result is wrapped in a new leaf node. This goes through AddDecision, so the
            // duplicate-choice rule also applies to results.
            return AddDecision(choice, new ResultTreeNode<TResult>(result));
        }

        /// <summary>
        /// Gets the node to which the specified choice leads.
        /// </summary>
        /// <param name="choice">Choice.</param>
        /// <returns>Node for the specified <paramref name="choice"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="choice"/> is <b>null</b>.</exception>
        /// <exception cref="KeyNotFoundException"><paramref name="choice"/> has not been registered.</exception>
        /// <remarks>Usually returns either a <see cref="DecisionTreeNode{TChoice}"/> or a <see cref="ResultTreeNode{T}"/>.</remarks>
        public ITreeNode GetDecision(T choice)
        {
            if (choice == null)
            {
                throw new ArgumentNullException("choice");
            }

            ITreeNode result;
            if (_decisions.TryGetValue(choice, out result))
            {
                return result;
            }
            
            // The message includes the choice to help identify which lookup failed.
            throw new KeyNotFoundException("Specified choice has not been registered: " + choice);
        }

        /// <summary>
        /// Gets the list of choices which are registered for this decision node.
        /// </summary>
        /// <returns>List of all registered choices, as an <see cref="IEnumerable{T}"/>.</returns>
        public IEnumerable<T> GetChoices()
        {
            // This returns the dictionary's live key view, not a copy. Adding a decision while the
            // keys are being enumerated makes the enumeration throw.
            return _decisions.Keys;
        }

        /// <summary>
        /// Attempts to get the choice which led to a result..
        /// </summary>
        /// <param name="decision">Result of the decision.</param>
        /// <param name="choice">Receives the choice.</param>
        /// <returns><b>True</b> if the decision was found and <paramref name="choice"/> was populated, <b>false</b> otherwise.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="decision"/> is <b>null</b>.</exception>
        public bool TryGetChoiceForDecision(ITreeNode decision, out T choice)
        {
            if (decision == null)
            {
                throw new ArgumentNullException("decision");
            }

            KeyValuePair<T, ITreeNode> item;
            // The decisions are scanned for the same node instance. The == on interface-typed
            // values compares references, and the cost grows linearly with the number of choices.
            if (_decisions.TryFirstOrDefault(item2 => item2.Value == decision, out item))
            {
                choice = item.Key;
                return true;
            }
            // On failure the out value is default(T).
            choice = default(T);
            return false;
        }

        public override string ToString()
        {
            // For example, a decision node with two string choices, reached through choice "A",
            // prints "A -> [System.String: 2]".
            return this.GetNodeDescription("[" + typeof(T) + ": " + GetChoices().Count() + "]");
        }
    }
    
    /// <summary>
    /// Represents a Result for the decision algorithm which is to be returned.
    /// </summary>
    /// <typeparam name="TResult">Type of the result encapsulated by the node.</typeparam>
    [System.ComponentModel.ImmutableObject(true)]
    public class ResultTreeNode<TResult> : ITreeNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResultTreeNode{TResult}"/> class.
        /// </summary>
        /// <param name="result">Result of the node.</param>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <b>null</b>.</exception>
        /// <exception cref="InvalidOperationException"> <paramref name="result"/> cannot be a tree node.</exception>
        public ResultTreeNode(TResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            // The traversal never descends into a leaf, so a tree node stored as a result would
            // hide any subtree it carries.
            var tn = result as ITreeNode;
            if (tn != null)
            {
                throw new InvalidOperationException("Result cannot be a tree node: " + tn);
            }

            Result = result;
        }

        /// <summary>
        /// Gets the result of this node.
        /// </summary>
        public TResult Result { get; private set; }

        /// <summary>
        /// This is set by the parent's AddDecision when the leaf is attached.
        /// </summary>
        IDecisionTreeNode ITreeNode.Parent { get; set; }

        public override string ToString()
        {
            // For example, an int result of 5 reached through choice "B" prints "B ->
            // [System.Int32] 5".
            return this.GetNodeDescription("[" + typeof(TResult) + "] " + this.Result);
        }
    }
}
