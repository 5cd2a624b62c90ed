/*
 * Subscribes through WMI to volume change events of one type on one drive and raises VolumeChanged
 * for each one that arrives. Watching starts in the constructor and stops on Dispose.
 */
using System;
using System.Management;


namespace EvraRen.Utilities
{
    public sealed class DriveVolumeChangeNotifier : IDisposable
    {
        public DriveVolumeChangeNotifier(DriveVolumeChangeNotifierEventType eventToNotify, string driveName)
        {
            var eventType = (int)eventToNotify;

            // Backslashes and double quotes are escaped so the name fits inside the double-quoted
            // WQL literal, e.g. C:\ becomes C:\\; a null name becomes an empty one.
            var escapedDriveName = (driveName ?? string.Empty).Replace(@"\", @"\\").Replace(@"""", @"\""");

            var query = new WqlEventQuery(@"SELECT * FROM Win32_VolumeChangeEvent WHERE DriveName = """ + escapedDriveName + @""" AND EventType = " + eventType);

            _watcher = new ManagementEventWatcher();
            _watcher.EventArrived += Watcher_EventArrived;
            _watcher.Query = query;

            _watcher.Start();
        }


        public event EventHandler VolumeChanged;

        
        
        public void Dispose()
        {
            _watcher.Stop();
            _watcher.Dispose();
        }



        private void Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            EventHandler handler = VolumeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }



        private readonly ManagementEventWatcher _watcher;
    }
}
