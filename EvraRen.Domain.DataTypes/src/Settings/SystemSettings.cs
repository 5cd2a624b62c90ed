using System;
using System.Diagnostics.CodeAnalysis;
using EvraRen.Domain.Cameras;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Settings
{
   /// <summary>
   ///   This class holds system-related parameters and settings, which are rarely changed.
   ///   Those are meant as parameters set manually by a service engineer and referred to as hidden since the clients shouldn't have access to
   ///   them.
   /// </summary>
   [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
   public class SystemSettings : IStorableSettings, ITypeSafePropertyChanged<SystemSettingPropertyName>
   {
      /// <summary>
      ///   Mercury software currently supports only 64-bit operating systems.
      /// </summary>
      public const string Platform = "x64";

      #region Constructor & destructor

      /// <summary>
      ///   default Constructor of the SystemSettings
      /// </summary>
      public SystemSettings()
      {
         // Every section is created here so that Clone, AssignFrom and CompareAndNotifyChanges can
         // dereference each property without a null check; a caller that later sets a property to
         // null breaks all three.
         ActiveCameraDevices = new ActiveCameraDevices();
         CameraParameters = new CameraParameters();
         SyncBoxParameters = new SyncBoxParameters();
         TestRigParameters = new TestRigParameters();
         UsbRelayParameters = new UsbRelayParameters();
         DebuggingParameters = new DebuggingParameters();
         RemotePresenterParameters = new RemotePresenterParameters();
         ReportGenerationParameters = new ReportGenerationParameters();
         ExamplesSettings = new ExamplesSettings();
         ApplicationParameters = new ApplicationParameters();
         HiddenSystemInfo = new HiddenSystemInfo();
      }

      /// <summary>
      ///   Copies the references held by src into this instance.
      /// </summary>
      /// <param name="src">src of assign</param>
      public void AssignFrom(SystemSettings src)
      {
         // This shares the section objects with src rather than copying them, so a later change
         // made through either instance is seen by both; use Clone when an independent copy is
         // needed.
         ActiveCameraDevices = src.ActiveCameraDevices;
         CameraParameters = src.CameraParameters;
         SyncBoxParameters = src.SyncBoxParameters;
         TestRigParameters = src.TestRigParameters;
         UsbRelayParameters = src.UsbRelayParameters;
         DebuggingParameters = src.DebuggingParameters;
         RemotePresenterParameters = src.RemotePresenterParameters;
         ReportGenerationParameters = src.ReportGenerationParameters;
         ExamplesSettings = src.ExamplesSettings;
         ApplicationParameters = src.ApplicationParameters;
         // HiddenSystemInfo is taken over like the other sections, although
         // CompareAndNotifyChanges never reports a change to it.
         HiddenSystemInfo = src.HiddenSystemInfo;
      }

      #endregion Constructor & destructor

      #region IClonable

      /// <summary>
      ///   Creates a new object that is a copy of the current instance.
      /// </summary>
      /// <returns>
      ///   A new object that is a copy of this instance.
      /// </returns>
      public IStorableSettings Clone()
      {
         // Each section is cloned separately so the copy shares no section object with this
         // instance. ActiveCameraDevices and CameraParameters are cast to
         // MemberwiseEqualityAndClonableObject first so that base Clone is the one called.
         var clone = new SystemSettings
                         {
                            ActiveCameraDevices =
                               (ActiveCameraDevices as MemberwiseEqualityAndClonableObject).Clone() as ActiveCameraDevices,
                            CameraParameters =
                               (CameraParameters as MemberwiseEqualityAndClonableObject).Clone() as CameraParameters,
                            SyncBoxParameters = SyncBoxParameters.Clone() as SyncBoxParameters,
                            TestRigParameters = TestRigParameters.Clone() as TestRigParameters,
                            UsbRelayParameters =
                               UsbRelayParameters.Clone() as UsbRelayParameters,
                            DebuggingParameters = DebuggingParameters.Clone() as DebuggingParameters,
                            RemotePresenterParameters = RemotePresenterParameters.Clone() as RemotePresenterParameters,
                            ReportGenerationParameters = ReportGenerationParameters.Clone() as ReportGenerationParameters,
                            ExamplesSettings = ExamplesSettings.Clone() as ExamplesSettings,
                            ApplicationParameters = ApplicationParameters.Clone() as ApplicationParameters,
                            HiddenSystemInfo = HiddenSystemInfo.Clone() as HiddenSystemInfo,
                         };

         return clone;
      }

      /// <summary>
      /// Compare between src and setting from hardware.
      /// if something changes - set the specific flag and raise the changes notification event.
      /// </summary>
      /// <param name="other">The other object</param>
      public void CompareAndNotifyChanges(object other)
      {
         // A direct cast throws InvalidCastException for an object that is not a SystemSettings,
         // so the null check below only covers a null argument.
         var src = (SystemSettings) other;
         if (src == null)
         {
            return;
         }

         // Each section is compared with its own Equals and raises its own event, so one call can
         // raise several notifications. Listeners are told the property name but not the new
         // value.
         if (!ActiveCameraDevices.Equals(src.ActiveCameraDevices))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.ActiveCameraDevices);
         }

         if (!CameraParameters.Equals(src.CameraParameters))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.CameraParameters);
         }

         if (!SyncBoxParameters.Equals(src.SyncBoxParameters))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.SyncBoxParameters);
         }

         if (!TestRigParameters.Equals(src.TestRigParameters))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.TestRigParameters);
         }

         if (!UsbRelayParameters.Equals(src.UsbRelayParameters))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.UsbRelayParameters);
         }

         if (!RemotePresenterParameters.Equals(src.RemotePresenterParameters))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.RemotePresenterParameters);
         }

         if (!ReportGenerationParameters.Equals(src.ReportGenerationParameters))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.ReportGenerationParameters);
         }

         if (!DebuggingParameters.Equals(src.DebuggingParameters))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.DebuggingParameters);
         }

         // The ExamplesSettings property is reported under the ExamplesParameters name, so
         // listeners must subscribe to that name.
         if (!ExamplesSettings.Equals(src.ExamplesSettings))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.ExamplesParameters);
         }

         // HiddenSystemInfo is not compared, so a change to it raises no event.
         if (!ApplicationParameters.Equals(src.ApplicationParameters))
         {
            PropertyChanged.SafeInvoke(this, SystemSettingPropertyName.ApplicationParameters);
         }
      }

      #endregion IClonable

      #region Public Accessors

      /// <summary>
      ///   Gets or sets the active camera devices.
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "activeCameraDevices")]
      [LocalizedDescription(ResourceType.Settings, "activeCameraDevicesDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public ActiveCameraDevices ActiveCameraDevices { get; set; }

      /// <summary>
      ///   Gets or sets the camera parameters.
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "cameras")]
      [LocalizedDescription(ResourceType.Settings, "camerasDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public CameraParameters CameraParameters { get; set; }

      /// <summary>
      ///   Gets or sets the sync box settings.
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "digitalSyncBox")]
      [LocalizedDescription(ResourceType.Settings, "digitalSyncBoxDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public SyncBoxParameters SyncBoxParameters { get; set; }

      /// <summary>
      ///   Gets or sets the Test rig settings.
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "testRig")]
      [LocalizedDescription(ResourceType.Settings, "testRigDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public TestRigParameters TestRigParameters { get; set; }

      /// <summary>
      ///   Gets or sets the Usb Relay settings.
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "usbRelay")]
      [LocalizedDescription(ResourceType.Settings, "usbRelayParamsDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public UsbRelayParameters UsbRelayParameters { get; set; }

      /// <summary>
      ///   Gets or sets the Remote Presenter Parameters
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "remotePresenter")]
      [LocalizedDescription(ResourceType.Settings, "remotePresenterDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public RemotePresenterParameters RemotePresenterParameters { get; set; }

      /// <summary>
      ///   Gets or sets the Report Generation flags and specific settings 
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "reportGeneration")]
      [LocalizedDescription(ResourceType.Settings, "reportGenerationDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public ReportGenerationParameters ReportGenerationParameters { get; set; }

      /// <summary>
      ///   Gets or sets the debugging parameters.
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "debugging")]
      [LocalizedDescription(ResourceType.Settings, "debuggingDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public DebuggingParameters DebuggingParameters { get; set; }

      /// <summary>
      ///   Gets or sets the examples of settings.
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "examplesParameters")]
      [LocalizedDescription(ResourceType.Settings, "examplesParametersDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public ExamplesSettings ExamplesSettings { get; set; }

      /// <summary>
      ///   Gets or sets the application settings.
      /// </summary>
      [LocalizedDisplayName(ResourceType.Settings, "applicationParameters")]
      [LocalizedDescription(ResourceType.Settings, "applicationParametersDesc")]
      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      public ApplicationParameters ApplicationParameters { get; set; }

      /// <summary>
      /// Gets or sets the hidden configuration info. It is not shown in the property browser.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public HiddenSystemInfo HiddenSystemInfo { get; set; }

      #endregion Public Accessors

      #region ITypeSafePropertyChanged<SystemSettingPropertyName> Members

      /// <summary>
      ///   Occurs when property value has been changed.
      /// </summary>
      public event TypeSafePropertyChangedEventHandler<SystemSettingPropertyName> PropertyChanged;

      #endregion ITypeSafePropertyChanged<SystemSettingPropertyName> Members
   }
}
