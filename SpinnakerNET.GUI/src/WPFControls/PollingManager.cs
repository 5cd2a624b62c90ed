using System.Threading;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Polls a node map at a fixed interval, so that features the camera changes by itself (those
    /// with a polling time) are read again and their controls hear of the change.
    /// </summary>
    internal class PollingManager
    {
        private readonly INodeMap _nodeMap;
        private Timer _timer;
        private int _frequencyInMs = 1000;

        public PollingManager(INodeMap nodeMap)
        {
            _nodeMap = nodeMap;
        }

        public bool PollingStarted { get { return _timer != null; } }

        /// <summary>The interval between two polls; a running poll takes it on at once.</summary>
        public int PollingFrequencyInMs
        {
            get { return _frequencyInMs; }
            set
            {
                _frequencyInMs = value;
                if (_timer != null)
                {
                    _timer.Change(value, value);
                }
            }
        }

        public void SetPollingFrequency(int frequencyInMs)
        {
            PollingFrequencyInMs = frequencyInMs;
        }

        public void StartPolling()
        {
            if (_timer == null && _frequencyInMs > 0)
            {
                _timer = new Timer(state => _nodeMap.Poll(_frequencyInMs), null, _frequencyInMs, _frequencyInMs);
            }
        }

        public void StopPolling()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}
