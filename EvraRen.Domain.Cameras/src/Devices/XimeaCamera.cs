/*
 * Exposes a XIMEA camera through the CameraBase and hardware-sync contracts by mapping each
 * property onto xiApi parameters: exposure in integer microseconds, gain and frame rate as floats,
 * and the area of interest as offsets and sizes snapped to step sizes. OpenCamera must run before
 * the other parameters are used; it opens the device by index, sets timing mode, buffer policy,
 * default exposure and 8-bit mono format, and records the maximum frame size. Starting and
 * stopping go through a XimeaCameraGrabber that shares the same xiCam object, and each frame it
 * reports while running is copied into a counted frame buffer and raised as a new-frame event. The
 * sync methods program GPI/GPO pins and the trigger source, and switch the grabber's error logging
 * off and back on.
 */
using System;
using System.Drawing;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using xiApi.NET;

namespace EvraRen.Domain.Cameras.Devices
{
  internal sealed class XimeaCamera : CameraBase, IHardwareSynchronizable
  {
    /// <summary>
    /// Written on every OpenCamera, so each open starts at 2000 us, which the ShutterMs getter
    /// reports as 2 ms.
    /// </summary>
    private const int DefaultExposure = 2000; // in us

    /// <summary>
    /// Width and left offset are rounded down to a multiple of this, e.g. 1023 becomes 1016.
    /// </summary>
    private const int WidthStep = 8;
    /// <summary>
    /// Height and top offset are rounded down to a multiple of this, e.g. 103 becomes 100.
    /// </summary>
    private const int HeightStep = 4;

    private readonly int _devId;
    private readonly XimeaCameraGrabber _grabber;
    /// <summary>
    /// The grabber receives this same instance, so parameters written here apply to the acquisition
    /// it runs.
    /// </summary>
    private readonly xiCam _camera = new xiCam();

    public XimeaCamera(int devId)
    {
      _devId = devId;
      _grabber = new XimeaCameraGrabber(_camera);
      // Subscribed once for the object's lifetime; the handler drops frames whenever IsRunning is
      // false.
      _grabber.IdentifiedProgressChanged += this.Grabber_IdentifiedProgressChanged;
    }

    #region CameraBase implementation

    public override DeviceCameraInfo DeviceCameraInfo
    {
      get
      {
        // True when the camera is not open yet; the device is then opened only for the three reads
        // below and closed again, so this property works before OpenCamera without leaving the
        // device open.
        bool wasOpen = !this.IsOpen;

        if (wasOpen)
          _camera.OpenDevice(_devId);

        // read description from camera
        string name = _camera.GetParamString(PRM.DEVICE_NAME);
        string type = _camera.GetParamString(PRM.DEVICE_TYPE);
        string serialID = _camera.GetParamString(PRM.DEVICE_SN);

        if (wasOpen)
          _camera.CloseDevice();

        // Name and type are joined as "name (type)" for the displayed camera name.
        return new DeviceCameraInfo(ActiveCameraDeviceBrandType.Ximea, serialID, 
                                    true, name + " (" + type + ")", false, Decimal.Zero);
      }
    }

    /* XIMEA camera does not support:
     * CameraSupportedFeature.HighSNR,
     */
    public override CameraSupportedFeature SupportedFeaturesWhenOpen
    {
      get
      {
        // The open set is the running set plus AOI size and position, so the AOI is only offered
        // while the camera is stopped.
        return this.SupportedFeaturesWhenRunning |
               CameraSupportedFeature.AoiSize |
               CameraSupportedFeature.AoiPosition;
      }
    }

    public override CameraSupportedFeature SupportedFeaturesWhenRunning
    {
      get
      {
        return CameraSupportedFeature.ShutterMs |
               CameraSupportedFeature.GainISO |
               CameraSupportedFeature.FPS;
      }
    }

    public override DecimalValueAndRange ShutterMs
    {
      get
      {
        // Integer microseconds times 0.001 give milliseconds, e.g. 2000 becomes 2.0; the same
        // scale is applied to the limits.
        double value = _camera.GetParamInt(PRM.EXPOSURE) * 0.001; // convert from us to ms
        double min = _camera.GetParamInt(PRM.EXPOSURE + PRM.MIN) * 0.001;
        double max = _camera.GetParamInt(PRM.EXPOSURE + PRM.MAX) * 0.001;

        return new DecimalValueAndRange
               {
                 Value = (decimal) value,
                 Minimum = (decimal) min,
                 Maximum = (decimal) max
               };
      }
      set
      {
        // The int cast drops fractional microseconds, e.g. 1.2345 ms is sent as 1234.
        _camera.SetParam(PRM.EXPOSURE, (int) (value.Value * 1000)); // convert from ms to us
        this.FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
      }
    }

    public override DecimalValueAndRange GainISO
    {
      get
      {
        float value = _camera.GetParamFloat(PRM.GAIN);
        float min = _camera.GetParamFloat(PRM.GAIN + PRM.MIN);
        float max = _camera.GetParamFloat(PRM.GAIN + PRM.MAX);

        return new DecimalValueAndRange
               {
                 Value = (decimal) value,
                 Minimum = (decimal) min,
                 Maximum = (decimal) max
               };
      }
      set
      {
        // The decimal is narrowed to float before it reaches the SDK.
        _camera.SetParam(PRM.GAIN, (float) value.Value);
        this.FirePropertyChanged(LiveCameraPropertyName.GainISO);
      }
    }

    protected override DecimalValueAndRange GetFps()
    {
      // Limits are queried by appending PRM.MIN or PRM.MAX to the parameter name, the same pattern
      // as the other properties.
      float value = _camera.GetParamFloat(PRM.FRAMERATE);
      float min = _camera.GetParamFloat(PRM.FRAMERATE + PRM.MIN);
      float max = _camera.GetParamFloat(PRM.FRAMERATE + PRM.MAX);

      return new DecimalValueAndRange
             {
               Value = (decimal) value,
               Minimum = (decimal) min,
               Maximum = (decimal) max
             };
    }

    protected override void SetFpsToCamera(Decimal fps)
    {
      // Narrowed to float; the FPS change notification is raised only after the write returns.
      _camera.SetParam(PRM.FRAMERATE, (float) fps);
      this.FirePropertyChanged(LiveCameraPropertyName.FPS);
    }

    public override Rectangle AOI
    {
      get
      {
        int left = _camera.GetParamInt(PRM.OFFSET_X);
        int top = _camera.GetParamInt(PRM.OFFSET_Y);
        int width = _camera.GetParamInt(PRM.WIDTH);
        int height = _camera.GetParamInt(PRM.HEIGHT);

        return new Rectangle(left, top, width, height);
      }
      set
      {
        // XIMEA camera requires that OffsetX + Width <= MaxWidth
        // and for OffsetY + Height <= MaxHeight
        // (see XIMEA API Manual - Chapter 14.15.2 "ROI selection and constrains")
        // => set the offsets to zero to fulfill these constraints, we'll set them later

        _camera.SetParam(PRM.OFFSET_X, 0);
        // Offsets are cleared first so a new width or height fits within the maximum regardless of
        // the previous offsets.
        _camera.SetParam(PRM.OFFSET_Y, 0);

        // Minimum sizes are read after the offsets are cleared.
        int minWidth = _camera.GetParamInt(PRM.WIDTH + PRM.MIN);
        int minHeight = _camera.GetParamInt(PRM.HEIGHT + PRM.MIN);

        // Rounded down to a multiple of 8 and raised to the minimum, e.g. 1023 gives 1016, and 5
        // rounds to 0 so the minimum is used instead.
        _camera.SetParam(PRM.WIDTH,
                         Math.Max(value.Width - (value.Width % WidthStep), minWidth));
        _camera.SetParam(PRM.HEIGHT,
                         Math.Max(value.Height - (value.Height % HeightStep), minHeight));

        // Offset limits are read only after the new size has been written.
        int minOffsetX = _camera.GetParamInt(PRM.OFFSET_X + PRM.MIN);
        int minOffsetY = _camera.GetParamInt(PRM.OFFSET_Y + PRM.MIN);

        // Left snaps to a multiple of 8 and Top to a multiple of 4, each raised to its minimum; no
        // upper clamp is applied here.
        _camera.SetParam(PRM.OFFSET_X,
                         Math.Max(value.Left - (value.Left % WidthStep), minOffsetX));
        _camera.SetParam(PRM.OFFSET_Y,
                         Math.Max(value.Top - (value.Top % HeightStep), minOffsetY));

        // Raised once, after all four parameters have been written.
        this.FirePropertyChanged(LiveCameraPropertyName.AOI);
      }
    }

    public override void OpenCamera()
    {
      _camera.OpenDevice(_devId);

      // Configure cap and buffer handling, see XIMEA API Manual - Chapter 12 "Acquisition Timing"
      _camera.SetParam(PRM.ACQ_TIMING_MODE, (int) XI_ACQ_TIMING_MODE.XI_ACQ_TIMING_MODE_FRAME_RATE_LIMIT);
      _camera.SetParam(PRM.BUFFER_POLICY, (int) XI_BP.XI_BP_SAFE);

      // configure exposure
      _camera.SetParam(PRM.EXPOSURE, DefaultExposure);

      _camera.SetParam(PRM.IMAGE_DATA_FORMAT, (int) XI_IMG_FORMAT.XI_MONO8);

      // read maximum frame size
      int maxWidth = _camera.GetParamInt(PRM.WIDTH + PRM.MAX);
      int maxHeight = _camera.GetParamInt(PRM.HEIGHT + PRM.MAX);

      // Read after the mono8 format is set, so the maximum reflects that format.
      this.MaxFrameSize = new Size(maxWidth, maxHeight);
      // Set only after every configuration call succeeded; an exception earlier leaves IsOpen
      // false.
      this.IsOpen = true;
    }

    public override void CloseCamera()
    {
      _camera.CloseDevice();
      this.IsOpen = false;
    }

    protected override void OnRequestStart()
    {
      // IsRunning becomes true only after Start returns, so frames reported before that are
      // dropped by the handler.
      _grabber.Start();
      this.IsRunning = true;
    }

    protected override void OnRequestStop()
    {
      // Attention: xiStop stops the acquisition of images from the camera but keeps
      // the last received images in the circular buffer.
      _grabber.Stop();
      this.IsRunning = false;
    }

    protected override void Release()
    {
      // Only the grabber is disposed here; the device itself is closed by CloseCamera.
      _grabber.Dispose();
    }

    #endregion

    #region IHardwareSynchronizable methods

    public CameraSyncMode SupportedSyncModes
    {
      get { return CameraSyncMode.ExternalTrigger | CameraSyncMode.MasterSlave; }
    }

    public void SetFwBusSyncOn(bool broadcast)
    {
      throw new NotSupportedException();
    }

    #region MasterSlave

    public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
    {
      // we're trying to adjust the requested GPO pin number
      int pinNumber = masterPars.PinNumber;

      // An out-of-range pin falls back to the lowest selector, e.g. pin 3 with range 0 to 1
      // becomes 0.
      int minGpoNumber = _camera.GetParamInt(PRM.GPO_SELECTOR + PRM.MIN);
      int maxGpoNumber = _camera.GetParamInt(PRM.GPO_SELECTOR + PRM.MAX);

      // for Xi10 the expected value is 0, 
      if (pinNumber < minGpoNumber || pinNumber > maxGpoNumber)
        pinNumber = minGpoNumber;

      _camera.SetParam(PRM.GPO_SELECTOR, pinNumber);
      // PinPolarity true selects the negative frame-active output, false the positive one.
      _camera.SetParam(PRM.GPO_MODE, masterPars.PinPolarity ? (int) XI_GPO_MODE.XI_GPO_FRAME_ACTIVE_NEG
        : (int) XI_GPO_MODE.XI_GPO_FRAME_ACTIVE);
      // XIMEA master camera doesn't require a slave connection from SDK's point of view
    }

    public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
    {
      // Slave setup is identical to external trigger setup.
      this.SetExternalSyncOn(slavePars);
    }

    #endregion

    public void SetExternalSyncOn(SlaveCameraTriggerParameters extPars)
    {
      // we're trying to adjust the requested GPI pin number
      int pinNumber = extPars.InputPinNumber;

      int minGpioNumber = _camera.GetParamInt(PRM.GPI_SELECTOR + PRM.MIN);
      int maxGpioNumber = _camera.GetParamInt(PRM.GPI_SELECTOR + PRM.MAX);

      // for Xi10 the expected value is 0,
      if (pinNumber < minGpioNumber || pinNumber > maxGpioNumber)
        pinNumber = minGpioNumber;

      // The selector must be written before GPI_MODE, because the mode applies to the selected
      // pin.
      _camera.SetParam(PRM.GPI_SELECTOR, pinNumber);
      _camera.SetParam(PRM.GPI_MODE, (int)XI_GPI_MODE.XI_GPI_TRIGGER);

      // The Xi10 camera has just one channel: 0
      _camera.SetParam(PRM.TRIGGER_SELECTOR, (int)XI_TRG_SELECTOR.XI_TRG_SEL_FRAME_START);

      // RisingNotFalling picks which edge of the input starts a frame.
      _camera.SetParam(PRM.TRIGGER_SOURCE,
                       extPars.RisingNotFalling
                         ? (int)XI_TRG_SOURCE.XI_TRG_EDGE_RISING
                         : (int)XI_TRG_SOURCE.XI_TRG_EDGE_FALLING);

      // Not very pretty - temporarily suspends error reporting for bad frames while in triggered mode
      _grabber.LogErrors = false;
    }

    public void SetSyncOff()
    {
      // The trigger source is turned off first, then every GPI pin in the range is set to off.
      _camera.SetParam(PRM.TRIGGER_SOURCE, (int) XI_TRG_SOURCE.XI_TRG_OFF);

      int minGpioNumber = _camera.GetParamInt(PRM.GPI_SELECTOR + PRM.MIN);
      int maxGpioNumber = _camera.GetParamInt(PRM.GPI_SELECTOR + PRM.MAX);

      for (int gpio = minGpioNumber; gpio <= maxGpioNumber; gpio++)
      {
        _camera.SetParam(PRM.GPI_SELECTOR, gpio);
        _camera.SetParam(PRM.GPI_MODE, (int) XI_GPI_MODE.XI_GPI_OFF);
      }

      int minGpoNumber = _camera.GetParamInt(PRM.GPO_SELECTOR + PRM.MIN);
      int maxGpoNumber = _camera.GetParamInt(PRM.GPO_SELECTOR + PRM.MAX);

      // Each GPO pin is selected and read; only the two frame-active modes that SetMasterSyncOn
      // writes are reset, other modes are left as found.
      for (int gpo = minGpoNumber; gpo <= maxGpoNumber; gpo++)
      {
        _camera.SetParam(PRM.GPO_SELECTOR, gpo);
        int curGpoMode = _camera.GetParamInt(PRM.GPO_MODE);

        // change the mode back to OFF only if we modified it earlier
        if (curGpoMode == (int) XI_GPO_MODE.XI_GPO_FRAME_ACTIVE ||
            curGpoMode == (int) XI_GPO_MODE.XI_GPO_FRAME_ACTIVE_NEG)
        {
          _camera.SetParam(PRM.GPO_MODE, (int) XI_GPO_MODE.XI_GPO_OFF);
        }
      }

      // error reporting is active again
      _grabber.LogErrors = true;
    }

    #endregion

    private void Grabber_IdentifiedProgressChanged(object sender, IdentifiedProgressEventArgs e)
    {
      // Wall-clock and performance-counter times are taken before the running check so they sit as
      // close to the frame's arrival as possible.
      DateTime dt = DateTime.Now;
      double perfNow = PerfCounter.Instance.Seconds;

      if (!IsRunning)
        return;

      int frameNum = _grabber.CurrentFrameInfo.GetFrameNum();
      double tstamp = _grabber.CurrentFrameInfo.GetTimestamp();

      var frameInfo = new CameraFrameInfo(frameNum, dt, perfNow, tstamp);

      int bufWidth = _grabber.CurrentFrameInfo.GetWidth();
      int bufHeight = _grabber.CurrentFrameInfo.GetHeight();

      // Width times height bytes is one byte per pixel, matching the mono8 format set on open; the
      // using releases this method's reference once the event has been raised.
      using (CountedRef<CameraFrameData> cfd = CameraFrameData.CreateCountedRef(bufWidth, bufHeight, false))
      {
        Array.Copy(_grabber.CurrentFrameData, cfd.Value.Data, bufWidth * bufHeight);

        FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, cfd));
      }
    }
  }
}
