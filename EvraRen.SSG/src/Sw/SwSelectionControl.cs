/*
 * Shows one combo box for each decision on the path from the root of a decision tree to the
 * current node, and rebuilds that chain whenever a choice changes. Picking an item asks the box's
 * tagged decision node for the next node, UpdateTree redraws the boxes for the path to that node,
 * and SelectionChanged is raised afterwards. When the path ends at a result node, GetSwModules
 * returns that node's result; otherwise it returns None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Utilities;
using EvraRen.SSG;

namespace EvraRen.SSG.Sw {
	public partial class SwSelectionControl : UserControl {
		/// <summary>
		/// The node the boxes currently lead to. It can be a decision node or a result node.
		/// </summary>
		ITreeNode _currentTreeNode;
		/// <summary>
		/// Stays true while UpdateTree sets items in code, so ComboBox_SelectedIndexChanged does
		/// not rebuild the tree again partway through a rebuild.
		/// </summary>
		bool _ignoreSelectedIndexChanged;


		public SwSelectionControl() {
			InitializeComponent();
			UpdateTree(RootNode);
			_ignoreSelectedIndexChanged = false;
		}


		void OnSelectionChanged() {
			var handler = SelectionChanged;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}


		public event EventHandler SelectionChanged;


		static void UpdateControlForDecisionNode(Controls.LabeledListComboBox comboBox, IDecisionTreeNode decisionNode) {
			if (comboBox == null) {
				throw new ArgumentNullException("comboBox");
			}
			if (decisionNode == null) {
				throw new ArgumentNullException("decisionNode");
			}
			// The label comes from the description of the node's first generic type argument.
			var text = decisionNode.GetType().GenericTypeArguments[0].TryGetDescription() + ": ";
			comboBox.Text = text;
			comboBox.DataSource = decisionNode.GetChoices().ToList<object>();
			// The tag lets the change handler find which decision this box answers.
			comboBox.Tag = decisionNode;
		}


		internal SwModule GetSwModules() {
			var resultNode = _currentTreeNode as ResultTreeNode<SwModule>;
			return resultNode != null ? resultNode.Result : SwModule.None;
		}


		void UpdateTree(ITreeNode currentNode) {
			if (currentNode == null) {
				throw new ArgumentNullException("currentNode");
			}

			_ignoreSelectedIndexChanged = true;
			SuspendLayout();

			_currentTreeNode = currentNode;

			var path = currentNode.GetPathToNode();
			var comboBoxesRequired = path.Length;
			// A result node at the end of the path needs no box. For example, a path of 3 nodes
			// ending in a result gets 2 boxes, and one ending in a decision gets 3.
			if (!(currentNode is IDecisionTreeNode)) {
				comboBoxesRequired--;
			}
			SetComboBoxCount(comboBoxesRequired);

			for (var n = 0; n < path.Length; n++) {
				// Box n-1 belongs to path[n-1], so it is set to the choice that led to path[n].
				if (n > 0 && path[n].Parent != null) {
					object choice;
					if (path[n].Parent.TryGetChoiceForDecision(path[n], out choice)) {
						((EvraRen.SSG.Controls.LabeledListComboBox)_flowLayoutForSelection.Controls[n - 1]).SelectedItem = choice;
					}
				}
				var decisionNode = path[n] as IDecisionTreeNode;
				if (decisionNode != null) {
					UpdateControlForDecisionNode((EvraRen.SSG.Controls.LabeledListComboBox)_flowLayoutForSelection.Controls[n], decisionNode);
				}
			}

			ResumeLayout();
			_flowLayoutForSelection.StretchChildren();
			_ignoreSelectedIndexChanged = false;
		}


		void SetComboBoxCount(int comboBoxCount) {
			SetControlCount<EvraRen.SSG.Controls.LabeledListComboBox>(comboBoxCount, _flowLayoutForSelection, () => {
				var cb = new EvraRen.SSG.Controls.LabeledListComboBox();
				cb.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
				return cb;
			}, (comboBox) => {
				comboBox.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
			});
			// The first box is disabled for the user; SetHwSystemType sets it instead.
			if (comboBoxCount > 0) {
				_flowLayoutForSelection.Controls[0].Enabled = false;
			}
		}


		void SetControlCount<T>(int controlCount, Control parentControl, Func<T> controlFactory, Action<T> unregisterAction) where T : Control {
			if (controlFactory == null) {
				throw new ArgumentNullException("controlFactory");
			}
			if (unregisterAction == null) {
				throw new ArgumentNullException("unregisterAction");
			}
			if (parentControl == null) {
				throw new ArgumentNullException("parentControl");
			}
			if (controlCount < 0) {
				throw new ArgumentOutOfRangeException("controlCount");
			}
			while (parentControl.Controls.Count < controlCount) {
				parentControl.Controls.Add(controlFactory());
			}
			// Boxes are removed from the end, and their handler is unhooked first.
			while (parentControl.Controls.Count > controlCount) {
				var comboBox = parentControl.Controls[parentControl.Controls.Count - 1];
				unregisterAction((T)comboBox);
				parentControl.Controls.Remove(comboBox);
			}
		}


		void ComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (_ignoreSelectedIndexChanged) {
				return;
			}
			var comboBox = (Controls.LabeledListComboBox)sender;
			var currentNode = (IDecisionTreeNode)comboBox.Tag;
			var item = comboBox.SelectedItem;
			// The node that GetDecision returns for the item becomes the new current node.
			UpdateTree(currentNode.GetDecision(item));
			OnSelectionChanged();
		}
	

		public void SetHwSystemType(HwSystemType type) {
			if (_flowLayoutForSelection.Controls.Count == 0) {
				throw new InvalidOperationException("At least one control must be present.");
			}
			((EvraRen.SSG.Controls.LabeledListComboBox)_flowLayoutForSelection.Controls[0]).SelectedItem = type;
		}
	}
}
