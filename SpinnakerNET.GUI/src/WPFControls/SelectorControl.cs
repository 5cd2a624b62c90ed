/*
 * Shows one check box per entry of a selector enumeration node and ties each box to a companion
 * boolean enable node, so that toggling a box selects its entry and then writes the boolean. The
 * three-argument Connect must run first: it looks up both nodes, probes each entry by selecting it
 * and reading the boolean, restores the original entry and then subscribes to node updates. Node
 * callbacks hand work to background workers, and the enable worker's result refreshes the matching
 * box. An optional timer polls every entry instead. A shared _skipCallback flag suppresses
 * callbacks caused by the control's own node writes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using SpinnakerNET;
using SpinnakerNET.GenApi;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for SelectorControl.xaml
    /// </summary>
    public sealed partial class SelectorControl : BaseClass
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SelectorControl));
        /// <summary>
        /// Only the three-argument Connect sets these nodes. UpdateControlStatus returns early
        /// while _checkboxes is still null, so polling before Connect never touches them.
        /// </summary>
        private IBool _selectorEnableNode;
        private IEnum _selectorEntryNode;
        private INodeMap _nodemap;
        /// <summary>
        /// Holds one box per entry that survived probing. Each box's Tag holds the entry it stands
        /// for.
        /// </summary>
        private List<CheckBox> _checkboxes = null;

        /// <summary>
        /// Each node's callbacks go through that node's own worker. An update that arrives while
        /// the worker is busy is dropped, not queued.
        /// </summary>
        private BackgroundWorker _selectorEntryNodeUpdateWorker;
        private BackgroundWorker _selectorEnableNodeUpdateWorker;

        public IBool SelectorEnable
        {
            get
            {
                return _selectorEnableNode;
            }
        }

        public IEnum SelectorEntry
        {
            get
            {
                return _selectorEntryNode;
            }
        }

        /// <summary>
        /// Updating value without triggering update callback
        /// </summary>
        bool _skipCallback = false;
        bool _disposed = false;

        /// <summary>
        /// Class constructor
        /// </summary>
        public SelectorControl()
            : base()
        {
            InitializeComponent();

            _selectorEntryNodeUpdateWorker = new BackgroundWorker();
            _selectorEntryNodeUpdateWorker.DoWork += new DoWorkEventHandler(selectorEntryNodeUpdateWorker_DoWork);

            _selectorEnableNodeUpdateWorker = new BackgroundWorker();
            _selectorEnableNodeUpdateWorker.DoWork += new DoWorkEventHandler(selectorEnableNodeUpdateWorker_DoWork);
            _selectorEnableNodeUpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(selectorEnableNodeUpdateWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Disconnecting on finalization as well as in Dispose(true) also unsubscribes controls
        /// that are never disposed.
        /// </summary>
        ~SelectorControl()
        {
            Disconnect();
        }

        /// <summary>
        /// _disposed makes repeated Dispose calls disconnect only once, while the base Dispose
        /// still runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Disconnect();
                }
                _disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Set Refresh timer (0= No refresh)
        /// </summary>
        /// <param name="seconds"> Refresh interval in milliseconds</param>
        public override void SetRefreshTime(int seconds)
        {
            // The value goes straight into the timer interval, so 500 polls every half second.
            // Zero or a negative value starts no timer.
            _refreshTime = seconds;

            if (_refreshTime > 0)
            {
                try
                {
                    // Each call with a positive value creates another timer. Each tick calls
                    // Refresh, which runs the full polling pass of UpdateControlStatus.
                    _timer = new System.Windows.Forms.Timer();
                    _timer.Interval = _refreshTime;
                    _timer.Tick += new EventHandler(timer_Tick);
                    _timer.Start();
                }
                catch (Exception)
                {

                }
            }
        }

        public override void Refresh()
        {
            UpdateControlStatus();
        }

        public override Visibility GetNameLabelVisibility()
        {
            // Connect sets the label to the enable node's display name, so an empty name collapses
            // the label.
            if (controlLabel.Content.ToString().Length > 0)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public override void Connect(INodeMap nodemap, string nodename, string namelabel = "")
        {
            // This control needs two nodes, so the base single-node overload always throws and
            // callers must use the overload below.
            throw new NotImplementedException(string.Format("See \"Connect(string EnableNode, string EntryNode, NodeMap nodemap)\""));
        }

        /// <summary>
        /// Arguments are checked in this order: nodemap, then the enable name, then the entry name,
        /// and each failure throws ArgumentNullException. The device serial is fetched between the
        /// first two checks, so later log lines carry it.
        /// </summary>
        public void Connect(string EnableNode, string EntryNode, INodeMap nodemap)
        {
            if (nodemap == null)
            {
                log.Error("Nodemap object is null");
                throw new ArgumentNullException("Nodemap object is null");
            }

            if (string.IsNullOrWhiteSpace(_serialNumber))
            {
                _serialNumber = BaseClass.RetrieveDeviceID(nodemap);
            }

            if (EnableNode == null || EnableNode.Length == 0)
            {
                log.Error(string.Format("{0}Selector Enable Node string can not be null nor empty", FormatedSerialNumber));
                throw new ArgumentNullException("Selector Enable Node string can not be null nor empty");
            }

            if (EntryNode == null || EntryNode.Length == 0)
            {
                log.Error(string.Format("{0}Selector Entry Node string can not be null nor empty", FormatedSerialNumber));
                throw new ArgumentNullException("Selector Entry Node string can not be null nor empty");
            }

            // The catch below rewraps every lookup failure, including the not-implemented cases
            // thrown inside, as an InvalidOperationException that keeps only the message. A
            // missing node leaves _featureAvailable false.
            try
            {
                _nodemap = nodemap;

                _selectorEnableNode = nodemap.GetNode<BoolNode>(EnableNode);

                if (_selectorEnableNode == null || !_selectorEnableNode.IsImplemented)
                {
                    _featureAvailable = false;
                    log.Debug(string.Format("{1}{0} is not implemented.", EnableNode, FormatedSerialNumber));
                    throw new InvalidOperationException(string.Format("{1}{0} is not implemented.", EnableNode, FormatedSerialNumber));
                }

                _selectorEntryNode = nodemap.GetNode<Enumeration>(EntryNode);

                if (_selectorEntryNode == null || !_selectorEntryNode.IsImplemented)
                {
                    _featureAvailable = false;
                    log.Debug(string.Format("{1}{0} is not implemented.", EntryNode, FormatedSerialNumber));
                    throw new InvalidOperationException(string.Format("{1}{0} is not implemented.", EntryNode, FormatedSerialNumber));
                }
            }

            catch (Exception ex)
            {
                log.Debug(string.Format("{0}Problem creating Selector Control. {1}", FormatedSerialNumber, ex.Message));
                throw new InvalidOperationException(String.Format("{0}Problem creating Selector Control. {1}", FormatedSerialNumber, ex.Message));
            }

            try
            {
                _featureAvailable = true;

                controlLabel.Content = _selectorEnableNode.DisplayName;
                expander.Header = _selectorEnableNode.DisplayName;

                // Save the current selector entry value
                long oldValue = _selectorEntryNode.Value.Int;

                // Create a new Selector (IBool selectorenable)
                // Selector Entries Enumerated like BlackLevelSelector, gainselector
                // Get through all avaliable entries and append to the vbox
                foreach (var entry in _selectorEntryNode.Entries)
                {
                    CheckBox checkbox = new CheckBox();
                    checkbox.Content = entry.DisplayName;

                    // When the entry can be written and the enable node read, the entry is
                    // selected and its boolean is read. Otherwise the box is still added but
                    // starts unchecked. An entry whose probe throws gets no box at all.
                    if (_selectorEntryNode.IsWritable && _selectorEnableNode.IsReadable)
                    {
                        try
                        {
                            _selectorEntryNode.Value = entry.Value;
                            checkbox.IsChecked = _selectorEnableNode.Value;
                        }

                        catch (Exception)
                        {
                            // Some options are not supported by the sensor ROI. Ignored...
                            continue;
                        }

                    }

                    checkbox.Margin = new Thickness(3);
                    // Clicks and refreshes use this Tag to select the entry this box stands for.
                    checkbox.Tag = entry;
                    checkbox.ToolTip = string.Format("Toggle {0}", entry.DisplayName);

                    checkbox.Click += new RoutedEventHandler(checkbox_Click);

                    itemContainer.Children.Add(checkbox);

                    // The list is created only when the first box is added. If every entry is
                    // skipped it stays null, and UpdateControlStatus then does nothing.
                    if (_checkboxes == null)
                    {
                        _checkboxes = new List<CheckBox>();
                    }

                    _checkboxes.Add(checkbox);
                }

                RegisterInterfaceEvents();

                // Restore the original value of selector entry
                try
                {
                    // Probing left the last entry selected, so the saved value is put back. For
                    // example, with entries A, B and C and B selected, the loop selects A, B and C
                    // in turn and B is restored here. The update handlers are attached only after
                    // this, so the probe writes never reach them.
                    _selectorEntryNode.Value = oldValue;
                }

                catch (Exception ex)
                {
                    log.Warn(string.Format("{0}Problem updating node value.", FormatedSerialNumber), ex);
                }

                // Register Callback
                _selectorEntryNode.Updated += new NodeEventHandler(selectorEntryNode_Updated);
                _selectorEnableNode.Updated += new NodeEventHandler(selectorEnableNode_Updated);

                // Disconnect unsubscribes only when this flag is set, so a Connect that fails
                // before this point leaves it unset.
                _callbackRegistered = true;
            }

            catch (Exception ex)
            {
                log.Error(string.Format("{0}Problem creating SelectorControl.", FormatedSerialNumber), ex);
                // Failures while building boxes are rethrown as a plain Exception carrying only
                // the message. Boxes already added stay in itemContainer.
                throw new Exception(string.Format("{1}Problem creating SelectorControl: {0}", ex.Message, FormatedSerialNumber));
            }
        }

        public override void Disconnect()
        {
            // Exceptions during teardown are swallowed, so calls from the finalizer and from
            // Dispose never throw out of here.
            try
            {
                if (_selectorEnableNode != null && _callbackRegistered)
                {
                    // A new delegate for the same instance method compares equal to the subscribed
                    // one, so this removes the earlier subscription.
                    _selectorEnableNode.Updated -= new NodeEventHandler(selectorEnableNode_Updated);
                }

                if (_selectorEntryNode != null && _callbackRegistered)
                {
                    _selectorEntryNode.Updated -= new NodeEventHandler(selectorEntryNode_Updated);
                }

                _mapper = null;
                base.Disconnect();
            }

            catch (Exception)
            {
            }
        }

        #region EventHandlers
        private void timer_Tick(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// BackgroundWorker raises completion on the synchronization context captured when it was
        /// started. Setting the flag keeps callbacks raised during the refresh from starting
        /// workers. The finally clears the flag even when reading e.Result throws because DoWork
        /// failed.
        /// </summary>
        private void selectorEnableNodeUpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _skipCallback = true;
                NodeStatus nd = (NodeStatus)e.Result;
                UpdateControlStatus(nd.CurrentNode);
            }

            catch (Exception)
            {
            }

            finally
            {
                _skipCallback = false;
            }
        }

        /// <summary>
        /// Builds and logs a NodeStatus for the entry node off the calling thread. No completion
        /// handler is attached to this worker, so e.Result is not read afterwards.
        /// </summary>
        private void selectorEntryNodeUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            INode param = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;

            NodeStatus nd = new NodeStatus(param);

            string message = string.Format("Spinnaker Callback: Feature=\"{0}\"", nd.NodeName);
            message += string.Format(", Value=\"{0}\"", nd.CurrentStringValue);
            LogNodeCallback(log, nd.NodeName, message);

            e.Result = nd;
        }

        /// <summary>
        /// The NodeStatus built here reaches the completion handler through e.Result, which then
        /// refreshes the box for the selected entry.
        /// </summary>
        private void selectorEnableNodeUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            INode param = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;

            NodeStatus nd = new NodeStatus(param);

            string message = string.Format("Spinnaker Callback: Feature=\"{0}\"", nd.NodeName);
            message += string.Format(", Value=\"{0}\"", nd.CurrentStringValue);
            LogNodeCallback(log, nd.NodeName, message);

            e.Result = nd;
        }

        private void selectorEnableNode_Updated(INode node)
        {
            // prevents updating selector enable state on an update callback triggered due to a change in an selector entry value
            if (_skipCallback)
            {
                return;
            }

            if (_nodeMap == null)
            {
                return;
            }

            // RunWorkerAsync throws InvalidOperationException on a busy worker, so the update is
            // dropped instead.
            if (_selectorEnableNodeUpdateWorker.IsBusy)
            {
                return;
            }

            _selectorEnableNodeUpdateWorker.RunWorkerAsync(node);
        }

        /// <summary>
        /// Uses the same three guards as the enable callback: updates are skipped during the
        /// control's own writes, while _nodeMap is null, and while the worker is still busy.
        /// </summary>
        private void selectorEntryNode_Updated(INode node)
        {
            //Work around to prevent checkbox to process update events.
            if (_skipCallback)
            {
                return;
            }

            if (_nodeMap == null)
            {
                return;
            }

            if (_selectorEntryNodeUpdateWorker.IsBusy)
            {
                return;
            }

            _selectorEntryNodeUpdateWorker.RunWorkerAsync(node);
        }

        private void checkbox_Click(object sender, RoutedEventArgs e)
        {
            _skipCallback = true;
            try
            {
                CheckBox selector = sender as CheckBox;
                if (selector == null)
                {
                    // The catch below absorbs this throw, so a sender that is not a check box
                    // simply does nothing.
                    throw new ArgumentNullException("Item is not a check box");
                }

                if (!_selectorEnableNode.IsWritable || !_selectorEntryNode.IsWritable)
                {
                    // do not allow changes if the item is not writable.
                    return;
                }

                IEnumEntry value = selector.Tag as IEnumEntry;

                _skipCallback = true;

                // The entry is written before the boolean because the enable value applies to
                // whichever entry is currently selected. The entry is not restored, so it stays on
                // the clicked item.
                _selectorEntryNode.Value = value.Value;
                _selectorEnableNode.Value = (System.Boolean)selector.IsChecked;

                _skipCallback = false;
            }

            catch (Exception)
            {
            }

            finally
            {
                _skipCallback = false;
            }
        }
        #endregion EventHandlers

        /// <summary>
        /// Updates all controls related to this component to reflect the latest status
        /// </summary>
        private void UpdateControlStatus(INode nodeChanged = null)
        {
            if (_checkboxes == null)
            {
                return;
            }

            // Nothing is refreshed unless the enable node can be read and the entry node can be
            // both read and written. Otherwise every box keeps its state.
            if (_selectorEnableNode.IsReadable && _selectorEntryNode.IsWritable && _selectorEntryNode.IsReadable)
            {
                // Work around to prevent callback to be triggered while the application is polling the
                // status to update the GUI, e.g. select an entry from the enumurated list, which will set
                // the value of the corresponding bool node such as "BlackLevelSelectorEnable", however, once
                // done, it will also send an update back to the checkbox as the bool node is updated. 
                _skipCallback = true;

                // Save the current selector entry value
                long oldValue = _selectorEntryNode.Value.Int;

                // A callback refresh updates only the first box whose entry symbol matches the
                // currently selected entry and leaves the selection alone. For example, with entry
                // X selected, only X's box takes the new boolean.
                if (nodeChanged != null)
                {
                    foreach (CheckBox checkbox in _checkboxes)
                    {
						IEnumEntry selector = (IEnumEntry)checkbox.Tag;
						if (selector != null && selector.Symbolic == _selectorEntryNode.Value.String)
						{
							try
							{
								checkbox.IsChecked = _selectorEnableNode.Value;
							}

							catch (Exception)
							{
								// Ignore the update
							}

							break;
						}
                    }
                }

                else
                {
                    // A polling refresh selects every entry in turn to read its boolean, then
                    // restores the saved entry. A box whose probe throws keeps its previous state.
                    foreach (CheckBox checkbox in _checkboxes)
                    {
                        try
                        {
							IEnumEntry selector = (IEnumEntry)checkbox.Tag;
							_selectorEntryNode.Value = selector.Value;
							checkbox.IsChecked = _selectorEnableNode.Value;
                        }

                        catch (Exception)
                        {
                            // Ignore the update
                        }
                    }

                    // Restore the original value of selector entry
                    try
                    {
                        _selectorEntryNode.Value = oldValue;
                    }

                    catch (Exception)
                    {
                    }
                }
            }

            // The flag is cleared on every path that reaches here, including when the readability
            // check skipped all work.
            _skipCallback = false;
        }
    }
}
