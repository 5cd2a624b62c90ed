/*
 * Builds camera GUI controls and dialogs from a GUI XML description and returns them by name,
 * index or feature name. It also works as a log4net appender that forwards events to registered
 * handlers. ConnectGUILibrary must run first: it takes the camera's node map, gets the XML from
 * the caller, the camera or a local file, and has a parser create the controls. It then subscribes
 * to device-removal events on every system interface. Until connected, the query methods return 0
 * or null. When a removed device's serial matches the camera's DeviceID, the factory disconnects
 * itself.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using SpinnakerNET.GUI.WPFControls;
using SpinnakerNET.GenApi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace SpinnakerNET.GUI
{
	public sealed class GUIFactory : IGUIFactory, IAppender
	{
		/// <summary>
		/// Raised with the camera and this factory once the parser reports that control creation
		/// has finished.
		/// </summary>
		public delegate void GUICreationCompleted(IManagedCamera camera, GUIFactory guiFactory);
		public event GUICreationCompleted GUICreationCompletedEventCallback;

		bool _connected;
		IXMLParser _xmlParser;
		INodeMap _nodeMap = null;
		/// <summary>
		/// Relative path of the fallback XML file, resolved against the current working directory.
		/// It is read only when no XML string is passed and the camera returns none.
		/// </summary>
		string _path = "Input.xml";
		/// <summary>
		/// Minimum level that DoAppend forwards; All lets every event through.
		/// </summary>
		Level _level = Level.All;

		IManagedCamera _camera = null;
		IManagedSystem _system = null;
		List<IManagedInterface> _infList;
		InterfaceEventListener _eventListener;
		string _serialNumber = null;
		/// <summary>
		/// True only when the XML in use came from the camera itself.
		/// </summary>
		bool _retrievedXmlFromCamera = false;
		string _appenderName = "GUIFactory";
		bool _appenderRegistered = false;
		bool _interfaceEventRegistered = false;
		List<ManagedLoggingEvent> _loggingHandlers = null;

		internal IXMLParser XMLParser
		{
			get { return _xmlParser; }
			set { _xmlParser = value; }
		}
		internal IManagedCamera ManagedCameraInterface
		{
			get { return _camera; }
			set { _camera = value; }
		}
		internal IManagedSystem ManagedSystemInterface
		{
			get { return _system; }
			set { _system = value; }
		}
		internal string XMLPath
		{
			get { return _path; }
			set { _path = value; }
		}
		internal bool ConnectionStatus
		{
			get { return _connected; }
			set { _connected = value; }
		}
		internal bool RetrievedXMLFromCamera
		{
			get { return _retrievedXmlFromCamera; }
			set { _retrievedXmlFromCamera = value; }
		}

		public GUIFactory()
		{
			_connected = false;
			_loggingHandlers = new List<ManagedLoggingEvent>();
		}
		/// <summary>
		/// Undoes interface event registration and releases the parser and interfaces if the caller
		/// never disconnected.
		/// </summary>
		~GUIFactory()
		{
			UnregisterInterfaceEvents();
			DisconnectGUILibrary();
		}
		public bool ConnectGUILibrary(IManagedCamera camera, String GUIXMLString = "")
		{
			try
			{
				if (camera == null)
				{
					return false;
				}
				// The node map is taken before the camera is stored. A camera that is not an
				// IManagedCameraBase throws here, and the catch marks the factory disconnected
				// before rethrowing.
				_nodeMap = ((IManagedCameraBase)camera).GetNodeMap();
				_camera = camera;

				XElement _xmlRoot = null;
				// The XML source is chosen in order: a non-empty caller string, then the camera's
				// own GUI XML, then the file at _path.
				if (GUIXMLString != null && GUIXMLString.Length > 0)
				{
					_xmlRoot = XElement.Parse(GUIXMLString);
					_retrievedXmlFromCamera = false;
				}
				else
				{
					string GUIXML = ((IManagedCameraBase)_camera).GetGuiXml();
					_retrievedXmlFromCamera = false;
					if (GUIXML != null && GUIXML.Length > 0)
					{
						_xmlRoot = System.Xml.Linq.XElement.Parse(GUIXML);
						_retrievedXmlFromCamera = true;
					}
					if (!_retrievedXmlFromCamera)
					{
						_xmlRoot = FetchXMLFromLocal(_xmlRoot);
					}
				}
				// An existing parser, such as one assigned through XMLParser, is reused rather
				// than replaced.
				if (_xmlParser == null)
				{
					_xmlParser = new XMLParser(_camera, _nodeMap, _xmlRoot);
				}
				// Subscribing before CreateControls lets a completion signalled during creation
				// reach GUICreationCompletedEventCallback.
				_xmlParser.GUICompletedEventCallback += GUICompletedEventCallback;
				_xmlParser.CreateControls();

				// After Parsing the Controls, we should register interface events
				RegisterInterfaceEvents();

				_connected = true;
				return true;
			}
			catch (Exception)
			{
				// Any failure leaves the factory disconnected and propagates the original
				// exception.
				_connected = false;	
				throw;
			}
		}

		/// <summary>
		/// Loads the XML from _path. A missing file or a parse error is rethrown as an
		/// InvalidOperationException carrying the message; for a missing file the message includes
		/// the working directory. The incoming argument is only overwritten.
		/// </summary>
		private XElement FetchXMLFromLocal(XElement _xmlRoot)
		{
			try
			{
				if (!File.Exists(_path))
				{
					throw new FileNotFoundException(string.Format("XML file {0} can not be found. Current Working Directory is: {1}", _path, Directory.GetCurrentDirectory()));
				}
				_xmlRoot = XElement.Load(_path);
			}
			catch (Exception ex2)
			{
				throw new InvalidOperationException(string.Format("Error Parsing XML! {0}Details: {1}", Environment.NewLine, ex2.Message));
			}
			return _xmlRoot;
		}

		/// <summary>
		/// Can be called more than once, because each resource is null-checked and cleared after
		/// disposal. Events are unregistered first, while the listener and interface list still
		/// exist.
		/// </summary>
		public void DisconnectGUILibrary()
		{
			UnregisterInterfaceEvents();
			_connected = false;
			_camera = null;
			if (_xmlParser != null)
				((System.IDisposable)_xmlParser).Dispose();
			if (_infList != null)
			{
				foreach (var inf in this._infList)
				{
					((IDisposable)inf).Dispose();
				}
				_infList = null;
			}
			_system = null;
			_xmlParser = null;
		}
		public bool IsConnected()
		{
			return _connected;
		}

		private void GUICompletedEventCallback()
		{
			if (GUICreationCompletedEventCallback != null)
			{
				GUICreationCompletedEventCallback(_camera, this);
			}
		}

		/// <summary>
		/// Does nothing if already registered. Otherwise it attaches one removal listener to each
		/// interface, creating the system and the interface list if absent, then caches DeviceID as
		/// the serial that OnDeviceRemoval compares against.
		/// </summary>
		private void RegisterInterfaceEvents()
		{
			if (_interfaceEventRegistered)
			{
				return;
			}
			_eventListener = new InterfaceEventListener();
			_eventListener.DeviceRemovalHandler += this.OnDeviceRemoval;
			if (_system == null)
			{
				_system = new ManagedSystem();
			}
			if (_infList == null)
			{
				_infList = _system.GetInterfaces();
			}
			foreach (var inf in this._infList)
			{
				inf.RegisterEvent(_eventListener);
				// The flag is set only when at least one interface exists, so with no interfaces a
				// later connect tries registration again.
				_interfaceEventRegistered = true;
			}

			try
			{
				// Get Serial Number
				IString node = _nodeMap.GetNode<IString>("DeviceID");
				if (node != null && node.IsReadable)
				{
					_serialNumber = node.Value;
				}
			}
			catch (Exception) // ignore the exception if no Device ID detected
			{ }
		}

		/// <summary>
		/// Unregisters only when the listener, system and interface list are all present; otherwise
		/// the flag stays set. Exceptions are swallowed so that teardown from the finalizer or a
		/// removal event keeps going.
		/// </summary>
		private void UnregisterInterfaceEvents()
		{
			if (!_interfaceEventRegistered)
			{
				return;
			}
			try 
			{
				if (_eventListener != null && _system != null && _infList != null)
				{
					foreach (var inf in this._infList)
					{
						inf.UnregisterEvent(_eventListener);
					}

					if (_eventListener != null)
					{
						_eventListener.DeviceRemovalHandler -= this.OnDeviceRemoval;
						_eventListener = null;
					}
					_interfaceEventRegistered = false;
				}
			}
			catch (Exception)
			{
				//ignore
			}
		}


		/// <summary>
		/// The numeric serial is compared as decimal text with the cached DeviceID, so 12345678
		/// matches "12345678".
		/// </summary>
		private void OnDeviceRemoval(System.UInt64 serialNumber)
		{
			var guiSN = serialNumber.ToString();
			try
			{
				if (guiSN == _serialNumber)
				{
					DisconnectGUILibrary();
				}
			}
			catch (Exception)
			{
				//ignore exception
			}
		}

		public PropertyGridWindow GetPropertyGridWindow()
		{
			PropertyGridWindow propertyGridWindow = new PropertyGridWindow();
			propertyGridWindow.Title = "Camera PropertyGrid";
			return propertyGridWindow;
		}

		public CameraSelectionWindow GetCameraSelectionWindow()
		{
			CameraSelectionWindow csw = new CameraSelectionWindow();
			return csw;
		}

		public ImageDrawingWindow GetImageDrawingWindow()
		{
			ImageDrawingWindow imgDrawingWindow = new ImageDrawingWindow();
			return imgDrawingWindow;
		}

		public UserControl GetCameraSelectionControl()
		{
			CameraSelectionControl csc = new CameraSelectionControl();
			return csc;
		}

		public UserControl GetPropertyGridControl()
		{
			PropertyGridControl pgc = new PropertyGridControl();
			return pgc;
		}

		public UserControl GetImageDrawingControl()
		{
			ImageDrawingControl imgCtr = new ImageDrawingControl(false);
			return imgCtr;
		}

		/// <summary>
		/// This and each query below return 0 or null while disconnected, and otherwise delegate to
		/// the parser.
		/// </summary>
		public int GetNumOfDialogs()
		{
			if (!_connected)
			{
				return 0;
			}
			return _xmlParser.GetNumOfDialogs();
		}

		public List<string> GetDialogNameList()
		{
			if (!_connected)
			{
				return null;
			}
			return _xmlParser.GetDialogNameList();
		}

		public Window GetDialogByName(string dialogName)
		{
			if (!_connected)
			{
				return null;
			}
			return _xmlParser.GetDialogByName(dialogName);
		}

		public Window GetDialogByIndex(int index)
		{
			if (!_connected)
			{
				return null;
			}
			return _xmlParser.GetDialogByIndex(index);
		}
		public int GetNumOfControls()
		{
			if (!_connected)
			{
				return 0;
			}
			return _xmlParser.GetNumOfControls();
		}

		public List<string> GetControlNameList()
		{
			if (!_connected)
			{
				return null;
			}
			return _xmlParser.GetControlNameList();
		}

		public UserControl GetControlByName(string controlName)
		{
			if (!_connected)
			{
				return null;
			}
			return _xmlParser.GetControlByName(controlName);
		}

		public UserControl GetControlByIndex(int index)
		{
			if (!_connected)
			{
				return null;
			}
			return _xmlParser.GetControlByIndex(index);
		}

		public List<UserControl> GetControlBySFNCName(string SFNCName)
		{
			if (!_connected)
			{
				return null;
			}
			return _xmlParser.GetControlByGenICamSFNCName(SFNCName);
		}

		public string Name
		{
			get
			{
				return _appenderName;
			}
			set
			{
				_appenderName = value;
			}
		}

		/// <summary>
		/// Drops the event when there are no handlers or its level is below _level. Otherwise it
		/// builds one event record, with a stack trace only when an exception is attached, and
		/// passes it to every handler in list order.
		/// </summary>
		public void DoAppend(LoggingEvent loggingEvent)
		{
			if (_loggingHandlers == null || _loggingHandlers.Count == 0)
			{
				return; // ignore
			}
			if (_level == Level.Off || loggingEvent.Level < _level)
			{
				return;
			}
			System.Diagnostics.StackTrace _st = null;
			if (loggingEvent.ExceptionObject != null)
			{
				_st = new System.Diagnostics.StackTrace(loggingEvent.ExceptionObject);
				
			}
			ManagedLoggingEventData _evtData = new ManagedLoggingEventData(loggingEvent.MessageObject.ToString(),
			"SpinnakerNETGUI", ToSpinnakerLoggingLevel(loggingEvent.Level), loggingEvent.TimeStamp, loggingEvent.LoggerName,
			_st, loggingEvent.Domain, loggingEvent.ExceptionObject);

			foreach (var l in _loggingHandlers)
			{
				l.OnLogEvent(_evtData);
			}
		}

		/// <summary>
		/// Maps each log4net level to the Spinnaker level of the same name. All, and any level not
		/// listed such as Trace or Verbose, map to TRACE.
		/// </summary>
		private ManagedLoggingLevel ToSpinnakerLoggingLevel(Level level)
		{
			if (level == Level.Off)
				return ManagedLoggingLevel.LOGGING_LEVEL_NONE;
			if (level == Level.Fatal)
				return ManagedLoggingLevel.LOGGING_LEVEL_FATAL;
			if (level == Level.Alert)
				return ManagedLoggingLevel.LOGGING_LEVEL_ALERT;
			if (level == Level.Critical)
				return ManagedLoggingLevel.LOGGING_LEVEL_CRITICAL;
			if (level == Level.Error)
				return ManagedLoggingLevel.LOGGING_LEVEL_ERROR;
			if (level == Level.Warn)
				return ManagedLoggingLevel.LOGGING_LEVEL_WARNING;
			if (level == Level.Notice)
				return ManagedLoggingLevel.LOGGING_LEVEL_NOTICE;
			if (level == Level.Info)
				return ManagedLoggingLevel.LOGGING_LEVEL_INFO;
			if (level == Level.Debug)
				return ManagedLoggingLevel.LOGGING_LEVEL_DEBUG;
			if (level == Level.All)
				return ManagedLoggingLevel.LOGGING_LEVEL_TRACE;

			return ManagedLoggingLevel.LOGGING_LEVEL_TRACE;
		}
		/// <summary>
		/// A null handler throws. A handler not in the list is ignored, and Remove drops only its
		/// first occurrence.
		/// </summary>
		public void UnregisterLoggingEvent(ManagedLoggingEvent handler)
		{
			if( handler == null)
			{
				throw new SpinnakerException("Handler is null");
			}
			if (_loggingHandlers.Contains(handler))
			{
				_loggingHandlers.Remove(handler);
			}
			return;
		}
		/// <summary>
		/// Removes every handler, after which DoAppend ignores all events.
		/// </summary>
		public void UnregisterLoggingEvent()
		{
			_loggingHandlers.Clear();
			return;
		}

		/// <summary>
		/// Closing the appender drops its handlers.
		/// </summary>
		public void Close()
		{
			UnregisterLoggingEvent();
		}

		/// <summary>
		/// Reports the current filter level, using the same mapping as ToSpinnakerLoggingLevel.
		/// </summary>
		public ManagedLoggingLevel GetLoggingEventPriority()
		{
			if (_level == Level.Off)
				return ManagedLoggingLevel.LOGGING_LEVEL_NONE;
			if (_level == Level.Fatal)
				return ManagedLoggingLevel.LOGGING_LEVEL_FATAL;
			if (_level == Level.Alert)
				return ManagedLoggingLevel.LOGGING_LEVEL_ALERT;
			if (_level == Level.Critical)
				return ManagedLoggingLevel.LOGGING_LEVEL_CRITICAL;
			if (_level == Level.Error)
				return ManagedLoggingLevel.LOGGING_LEVEL_ERROR;
			if (_level == Level.Warn)
				return ManagedLoggingLevel.LOGGING_LEVEL_WARNING;
			if (_level == Level.Notice)
				return ManagedLoggingLevel.LOGGING_LEVEL_NOTICE;
			if (_level == Level.Info)
				return ManagedLoggingLevel.LOGGING_LEVEL_INFO;
			if (_level == Level.Debug)
				return ManagedLoggingLevel.LOGGING_LEVEL_DEBUG;
			if (_level == Level.All)
				return ManagedLoggingLevel.LOGGING_LEVEL_TRACE;

			return ManagedLoggingLevel.LOGGING_LEVEL_TRACE;
		}

	}
}
