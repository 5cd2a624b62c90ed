/*
 * Holds the GUI's persisted settings as one shared instance and saves or restores them as XML in a
 * Spinnaker folder under the machine-wide application data directory. The instance groups five
 * nested settings classes, one per area of the GUI, and the private constructor creates each with
 * its defaults. LoadPersistentSettings deserializes the file into a temporary instance and swaps
 * its groups into the shared one. SavePersistentSettings writes the shared instance back, and both
 * hold the same mutex for the whole file operation. XmlSerializer handles only public read-write
 * properties, so each setting is a property with a public setter over a private field that holds
 * its default.
 */
using log4net;
using SpinnakerNET.GenApi;
using SpinnakerNET.GUI.WPFControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// This class saves and restores settings from a file
    /// </summary>
    [Serializable]
    public class PersistentSettings
    {
        /// <summary>
        /// Logging object
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(PersistentSettings));

        /// <summary>
        /// Member value for file read-write exclusive lock
        /// </summary>
        private Mutex _FileIOGuard; 

        /// <summary>
        /// Name of the settings file
        /// </summary>
        private const string K_SettingsFileName = "SpinnakerNetGui.xml";

        /// <summary>
        /// File format version
        /// </summary>
        private float _version = 1;
        /// <summary>
        /// Property for the version of the xml file format
        /// </summary>
        [XmlAttribute("XMLVersion")]
        public float Version { // We need a get/set or else the XmlSerialization will not serialize this member variable. So we use a readonly setter.
            get
            {
                return _version;
            }
            // The setter discards its value, so an XMLVersion read from a file is ignored and
            // Version always reports the field's initial value of 1.
            set
            {
            }
        }

        /// <summary>
        /// Camera selection control settings
        /// </summary>
        [XmlElement("CameraSelectionControl")]
        public CameraSelectionControlSettings CameraSelectionControlPersistentSettings { get; set; }

        /// <summary>
        /// Property tree view settings
        /// </summary>
        [XmlElement("PropertyTreeview")]
        public PropertyTreeViewSettings PropertyTreeViewPersistentSettings { get; set; }

        /// <summary>
        /// Image drawing window settings
        /// </summary>
        [XmlElement("ImageDrawingWindow")]
        public ImageDrawingWindowSettings ImageDrawingWindowPersistentSettings { get; set; }

        /// <summary>
        /// Log viewer window settings
        /// </summary>
        [XmlElement("LogViewWindow")]
        public LogViewSettings LogViewWindowPersistentSettings { get; set; }

        /// <summary>
        /// General GUI settings
        /// </summary>
        [XmlElement("General")]
        public GeneralSettings GeneralPersistentSettings { get; set; }

        /// <summary>
        /// Reference to singleton object
        /// </summary>
        private static PersistentSettings instance;

        /// <summary>
        /// private constructor for singleton object
        /// </summary>
        private PersistentSettings()
        {
            // The mutex is unnamed and belongs to this instance, so it orders file access only
            // between threads of this process, not between separate processes using the same file.
            _FileIOGuard = new Mutex();
            // Every group starts with its field defaults, so a new instance is usable before any
            // file is loaded and a first save writes those defaults.
            CameraSelectionControlPersistentSettings = new CameraSelectionControlSettings();
            PropertyTreeViewPersistentSettings = new PropertyTreeViewSettings();
            ImageDrawingWindowPersistentSettings = new ImageDrawingWindowSettings();
            LogViewWindowPersistentSettings = new LogViewSettings();
            GeneralPersistentSettings = new GeneralSettings();
        }
        /// <summary>
        /// Returns access to the singleton
        /// </summary>
        public static PersistentSettings Instance
        {
            get
            {
                // The instance is built on first access; until LoadPersistentSettings runs,
                // callers see the constructor's defaults.
                if (instance == null)
                {
                    instance = new PersistentSettings();
                }
                return instance;
            }
        }

        private static string GetSettingsFilePath()
        {
            // Joins the common application data folder, a fixed Spinnaker subfolder and the file
            // name, giving <CommonApplicationData>\Spinnaker\SpinnakerNetGui.xml. Neither load nor
            // save creates the Spinnaker folder, so if it is absent a save fails with
            // DirectoryNotFoundException, which is logged as an error.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                "\\Spinnaker\\" + K_SettingsFileName;
        }

        /// <summary>
        /// Loads the settings from the corresponding file if possible
        /// </summary>
        public void LoadPersistentSettings()
        {
            // Block other threads until the file operation has been perfomed
            _FileIOGuard.WaitOne();

            // Declared outside the try so the finally block can close whatever stream was opened,
            // even when deserialization throws.
            FileStream fileStream = null;
            try
            {
                PersistentSettings tempSettings = null;
                // FileMode.Open throws FileNotFoundException when the file is absent, which the
                // first catch treats as the normal first-run case, leaving the defaults in place.
                // A missing Spinnaker folder raises DirectoryNotFoundException instead, which is
                // not a FileNotFoundException, so it reaches the general catch and is logged as a
                // warning.
                fileStream = new FileStream(GetSettingsFilePath(), FileMode.Open);
                // The serializer is built per call from the type; XmlSerializer's type-based
                // constructor reuses its generated serializer after the first call.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(PersistentSettings));
                // Deserializing into a separate object means a malformed file throws before
                // anything is copied, so the current settings stay unchanged on any failure.
                tempSettings = (PersistentSettings)xmlSerializer.Deserialize(fileStream);
                this.CopySettings(tempSettings);
            }
            catch (FileNotFoundException)
            {
                // First case, we start without a settings file, no error
            }
            catch (Exception exc)
            {
                // Some other problem occurred
                log.Warn("Problem loading settings from file.", exc);
            }
            finally
            {
                // fileStream stays null when the FileStream constructor itself threw, so only a
                // stream that was actually opened is closed.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                // Released in finally so the mutex is freed on every path, including the swallowed
                // exceptions. Mutex ownership is per thread, and this release runs on the same
                // thread that waited.
                _FileIOGuard.ReleaseMutex();
            }
        }

        /// <summary>
        /// Saves the settings to the corresponding file 
        /// </summary>
        public void SavePersistentSettings()
        {
            // Block other threads untill the file operation has been perfomed
            _FileIOGuard.WaitOne();

            FileStream fileStream = null;
            try
            {
                // FileMode.Create truncates an existing file or makes a new one, so each save
                // replaces the whole file rather than merging with it. If serialization throws
                // partway, the file keeps only what was written before the exception.
                fileStream = new FileStream(GetSettingsFilePath(), FileMode.Create);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(PersistentSettings));
                // Writes this shared instance: the XMLVersion attribute and the five group
                // elements. Private fields such as the logger and the mutex are not public, so
                // they are not written.
                xmlSerializer.Serialize(fileStream, this);
            }
            catch (Exception exc)
            {
                // Some other problem occurred
                log.Error("Problem saving settings to file.", exc);
            }
            finally
            {
                // Closing flushes the buffered XML to disk; it runs even after a logged failure.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                _FileIOGuard.ReleaseMutex();
            }
        }

        /// <summary>
        /// Replaces each group reference rather than copying values, so code that earlier took a
        /// reference to a group object keeps the old object and does not see the loaded values.
        /// Version is not copied.
        /// </summary>
        private void CopySettings(PersistentSettings settings)
        {
            this.CameraSelectionControlPersistentSettings = settings.CameraSelectionControlPersistentSettings;
            this.ImageDrawingWindowPersistentSettings = settings.ImageDrawingWindowPersistentSettings;
            this.PropertyTreeViewPersistentSettings = settings.PropertyTreeViewPersistentSettings;
            this.LogViewWindowPersistentSettings = settings.LogViewWindowPersistentSettings;
            this.GeneralPersistentSettings = settings.GeneralPersistentSettings;
        }

        /// <summary>
        /// Camera list options, written under the CameraSelectionControl element. A bare
        /// [XmlElement] uses the property name as the element name. Renaming a property therefore
        /// changes the file format, and a value stored under the old name is ignored on load,
        /// leaving the field's default.
        /// </summary>
        [Serializable]
        public class CameraSelectionControlSettings
        {
            // INFO: These class variables need a public __set__ method otherwise XmlSerialization will ignore them, same for enums!            

            [XmlElement]
            public bool ShowAllAdapters {
                get
                {
                    return _showAllAdapters;
                }
                set {
                    _showAllAdapters = value;
                }
            }

            [XmlElement]
            public bool ShowOryxInfo {
                get {
                    return _showOryxInfo;
                }
                set {
                    _showOryxInfo = value;
                }
            }

            /// <summary>
            /// Camera list menu user settings
            /// </summary>
            private bool _showAllAdapters = false;

            private bool _showOryxInfo = true;

        }

        /// <summary>
        /// Property tree options under the PropertyTreeview element. XmlSerializer writes enum
        /// properties by member name, not number. If a file holds an enum name that no longer
        /// exists, the whole load throws, is logged as a warning, and every setting keeps its
        /// current value.
        /// </summary>
        [Serializable]
        public class PropertyTreeViewSettings
        {
            // INFO: These class variables need a public __set__ method otherwise XmlSerialization will ignore them, same for enums!

            [XmlElement]
            public SortMethods TreeViewSortMethod
            {
                get
                {
                    return _treeViewSortMethod;
                }
                set
                {
                    _treeViewSortMethod = value;
                }
            }

            [XmlElement]
            public bool PollingEnabled
            {
                get
                {
                    return _pollingEnabled;
                }
                set
                {
                    _pollingEnabled = value;
                }
            }

            [XmlElement]
            public int PollingFrequency
            {
                get
                {
                    return _pollingFrequency;
                }
                set
                {
                    _pollingFrequency = value;
                }
            }

            /// <summary>
            /// Visibility here resolves to the GenApi visibility level, since this file has no WPF
            /// using; Guru is its default.
            /// </summary>
            [XmlElement]
            public Visibility TreeViewVisibility
            {
                get
                {
                    return _visibility;
                }
                set
                {
                    _visibility = value;
                }
            }

            /// <summary>
            /// Vars for controls in this grid
            /// </summary>
            private SortMethods _treeViewSortMethod = SortMethods.XML;
            private Boolean _pollingEnabled = true;
            private Visibility _visibility = Visibility.Guru;
            private int _pollingFrequency = 5000;

        }

        /// <summary>
        /// Image display options under the ImageDrawingWindow element: hold and stretch behaviour,
        /// color processing, crosshair geometry, loupe size and zoom, rotation, and a list of
        /// selected items.
        /// </summary>
        [Serializable]
        public class ImageDrawingWindowSettings
        {
            /// <summary>
            /// With [XmlElement] on a list, each string is written as its own repeated
            /// SelectedItems element with no wrapping element, so an empty list writes nothing.
            /// </summary>
            [XmlElement]
            public List<string> SelectedItems {
                get
                {
                    return _selectedItems;
                }
                set {
                    _selectedItems = value;
                }
            }

            [XmlElement]
            public bool HoldLastImage {
                get
                {
                    return _holdLastImage;
                }
                set {
                    _holdLastImage = value;
                }
            }

            [XmlElement]
            public ColorProcessingAlgorithm ColorProcessingAlgorithm {
                get
                {
                    return _colorProcessingMethod;
                }
                set {
                    _colorProcessingMethod = value;
                }
            }

            [XmlElement]
            public bool StretchToFit {
                get
                {
                    return _stretchToFit;
                }
                set {
                    _stretchToFit = value;
                }
            }

            [XmlElement]
            public bool EnableDrawImage {
                get
                {
                    return _enableDrawImage;
                }
                set {
                    _enableDrawImage = value;
                }
            }

            [XmlElement]
            public bool EnableCrosshair {
                get
                {
                    return _enableCrosshair;
                }
                set {
                    _enableCrosshair = value;
                }
            }

            /// <summary>
            /// The crosshair offsets are signed and keep negative values; the line length and
            /// stroke thickness below are unsigned and cannot hold negative numbers.
            /// </summary>
            [XmlElement]
            public int CrosshairOffsetX {
                get {
                    return _crosshairOffsetX;
                }
                set {
                    _crosshairOffsetX = value;
                }
            }

            [XmlElement]
            public int CrosshairOffsetY {
                get
                {
                    return _crosshairOffsetY;
                }
                set {
                    _crosshairOffsetY = value;
                }
            }

            [XmlElement]
            public uint CrosshairLineLength {
                get
                {
                    return _crosshairLineLength;
                }
                set {
                    _crosshairLineLength = value;
                }
            }

            [XmlElement]
            public uint CrosshairStrokeThickness {
                get
                {
                    return _crosshairStrokeThickness;
                }
                set {
                    _crosshairStrokeThickness = value;
                }
            }

            [XmlElement]
            public double LoupeHeight {
                get
                {
                    return _loupeHeight;
                }
                set {
                    _loupeHeight = value;
                }
            }

            [XmlElement]
            public double LoupeWidth {
                get
                {
                    return _loupeWidth;
                }
                set {
                    _loupeWidth = value;
                }
            }

            [XmlElement]
            public double LoupeZoomRatio {
                get
                {
                    return _loupeZoomRatio;
                }
                set {
                    _loupeZoomRatio = value;
                }
            }

            [XmlElement]
            public RotationAngle RotationAngle {
                get
                {
                    return _rotationAngle;
                }
                set {
                    _rotationAngle = value;
                }
            }

            /// <summary>
            /// shall the last image be hold during a restart of image drawing?
            /// </summary>
            private bool _holdLastImage = true;

            /// <summary>
            /// The default is a raw cast from an integer rather than a named member. XmlSerializer
            /// writes enums by name, so saving needs this value to match a defined member of
            /// ColorProcessingAlgorithm.
            /// </summary>
            private ColorProcessingAlgorithm _colorProcessingMethod = (ColorProcessingAlgorithm)2;

            private bool _stretchToFit = false;

            private bool _enableDrawImage = true;

            private bool _enableCrosshair = false;

            private int _crosshairOffsetX = 0;

            private int _crosshairOffsetY = 0;

            private uint _crosshairLineLength = 100;

            private uint _crosshairStrokeThickness = 35;

            private double _loupeZoomRatio = 0.3;

            private double _loupeWidth = 400;

            private double _loupeHeight = 400;

            /// <summary>
            /// RotationAngle._0 is the starting rotation; its member name is what appears in the
            /// file.
            /// </summary>
            private RotationAngle _rotationAngle = RotationAngle._0;

            private List<string> _selectedItems = new List<string>();
        }

        /// <summary>
        /// Log viewer options under the LogViewWindow element: which log sources to show, minimum
        /// priority, sort order, column visibility, row display, message capacity and refresh
        /// interval.
        /// </summary>
        [Serializable]
        public class LogViewSettings
        {
            [XmlElement]
            public bool ShowLibraryLog {
                get
                {
                    return _showLibraryLog;
                }
                set {
                    _showLibraryLog = value;
                }
            }

            [XmlElement]
            public bool ShowGUILog {
                get
                {
                    return _showGUILog;
                }
                set {
                    _showGUILog = value;
                }
            }

            /// <summary>
            /// The element is named MinimumPriority after the property, while the backing field is
            /// _filterByPriority; the file format follows the property name only.
            /// </summary>
            [XmlElement]
            public ManagedLoggingLevel MinimumPriority {
                get
                {
                    return _filterByPriority;
                }
                set {
                    _filterByPriority = value;
                }
            }

            [XmlElement]
            public MessageSortMethod SortMethod {
                get
                {
                    return _messageSortMethod;
                }
                set {
                    _messageSortMethod = value;
                }
            }

            [XmlElement]
            public bool ColumnPriorityVisible {
                get
                {
                    return _columnPriorityVisible;
                }
                set {
                    _columnPriorityVisible = value;
                }
            }

            [XmlElement]
            public bool ColumnTimestampVisible {
                get
                {
                    return _columnTimestampVisible;
                }
                set {
                    _columnTimestampVisible = value;
                }
            }

            [XmlElement]
            public bool ColumnLoggerVisible {
                get
                {
                    return _columnLoggerVisible;
                }
                set {
                    _columnLoggerVisible = value;
                }
            }

            [XmlElement]
            public bool ColumnComponentVisible {
                get
                {
                    return _columnComponentVisible;
                }
                set {
                    _columnComponentVisible = value;
                }
            }

            [XmlElement]
            public bool ColumnMessageVisible {
                get
                {
                    return _columnMessageVisible;
                }
                set {
                    _columnMessageVisible = value;
                }
            }

            [XmlElement]
            public bool ColumnDetailsVisible {
                get
                {
                    return _columnDetailsVisible;
                }
                set {
                    _columnDetailsVisible = value;
                }
            }

            [XmlElement]
            public bool DisplayRowDetails {
                get
                {
                    return _displayRowDetails;
                }
                set {
                    _displayRowDetails = value;
                }
            }

            [XmlElement]
            public bool AlternativeRowBackground {
                get
                {
                    return _alternativeRowBackground;
                }
                set {
                    _alternativeRowBackground = value;
                }
            }

            [XmlElement]
            public bool ShowStatusBar {
                get {
                    return _showStatusBar;
                }
                set
                {
                    _showStatusBar = value;
                }
            }

            [XmlElement]
            public int MessageDisplayCapacity {
                get {
                    return _maximumNumberOfMessagesToDisplay;
                }
                set {
                    _maximumNumberOfMessagesToDisplay = value;
                }
            }

            /// <summary>
            /// The property name, spelled as it stands, is also the XML element name. Changing its
            /// spelling changes the stored element, and existing files would then lose this value
            /// on load.
            /// </summary>
            [XmlElement]
            public int RefershInterval {
                get
                {
                    return _refreshInterval;
                }
                set {
                    _refreshInterval = value;
                }
            }            


            private bool _showLibraryLog = false;

            private bool _showGUILog = true;

            /// <summary>
            /// Filter by priority
            /// </summary>
            private ManagedLoggingLevel _filterByPriority = (ManagedLoggingLevel)500;

            /// <summary>
            /// Message sort method
            /// </summary>
            private MessageSortMethod _messageSortMethod = MessageSortMethod.Timestamp;

            /// <summary>
            /// Column Visibility
            /// </summary>
            private bool _columnPriorityVisible = true;
            private bool _columnTimestampVisible = true;
            private bool _columnLoggerVisible = true;
            private bool _columnComponentVisible = true;
            private bool _columnMessageVisible = true;
            private bool _columnDetailsVisible = true;

            private bool _displayRowDetails = false;
            private bool _alternativeRowBackground = false;
            private bool _showStatusBar = true;

            /// <summary>
            /// Both integer defaults are 1000, and values are stored as given with no range check.
            /// </summary>
            private int _maximumNumberOfMessagesToDisplay = 1000;
            private int _refreshInterval = 1000;
        }

        /// <summary>
        /// Different general settings besides Camera selection and PropertyTree
        /// </summary>
        [Serializable]
        public class GeneralSettings
        {
            /// <summary>
            /// GeneralSettings holds only the GPU rendering switch, written under the General
            /// element; it defaults to off.
            /// </summary>
            [XmlElement]
            public bool EnableGPURendering {
                get
                {
                    return _enableGPURendering;
                }
                set {
                    _enableGPURendering = value;
                }
            }

            /// <summary>
            /// if the GPU should be used for image rendering
            /// </summary>
            private bool _enableGPURendering = false;


        }
    }
}
