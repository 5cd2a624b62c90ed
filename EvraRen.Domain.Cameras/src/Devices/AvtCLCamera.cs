using System;
using System.Drawing;
using System.Globalization;
using EvraRen.Utilities.InputOutputHelper;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras.Devices
{
  /// <summary>
  /// Facilitates configuration of Prosilica cameras with Camera Link interface.
  /// Camera is controlled through serial interface according to specification of
  /// <a href="http://cdn.alliedvisiontec.com/us/products/files/miscellaneous/applicationnotes/ProsilicaCL_Comm_Interface_AVT_AN.pdf">
  ///  Prosilica GC, GX &amp; CL cameras: Camera Link Serial Communication over RS-232 AppNote
  /// </a>
  /// </summary>
  internal sealed class AvtCLCamera : ICameraLinkCamera
  {
    /// <summary>
    /// Splits response lines in SplitToTokens.
    /// </summary>
    private const string ValueDelimiter = "\r\n"; // CR followed by LF
    private const string SendMessageDelimiter = "\r"; // CR is the delimiter for send messages
    private const string ReceivedMessageDelimiter = ">"; // '>' or "FOT" is delimiter for received message
    /// <summary>
    /// VerifyDevice accepts only names starting with this text.
    /// </summary>
    private const string SupportedCameraName = "Bonito"; // GX1050CL => Bonito

    private readonly ComDataParameters _comParameters;
      
    private Rectangle _aoi;
    private string _cameraName;
    private ComPortAsciiWrapper _comPort;
    private int _serialNumber;
    private int _timerResolution;
    
    /// <summary>
    /// Opens the port, verifies the device, and closes it again, so the port is closed after
    /// construction.
    /// </summary>
    public AvtCLCamera(ComDataParameters comParameters)
    {
      if(comParameters == null)
        throw new ArgumentNullException("comParameters");

      if (String.IsNullOrEmpty(comParameters.PortName))
        throw new ArgumentException("CameraLink COM port name cannot be empty.");

      _comParameters = comParameters;

      // in order to verify the device we need to open and close it
      try
      {
        this.OpenCamera();

        if (!this.VerifyDevice())
          throw new InvalidOperationException("No valid AVT Camera Link camera found at specified port!");
      }
      finally
      {
        this.CloseCamera();
      }
    }

    public event EventHandler StartingOrStopping;

    public event TypeSafePropertyChangedEventHandler<LiveCameraPropertyName> PropertyChanged;

    #region ICameraLinkCamera implementation (plus some private methods)

    public string SerialPortName
    {
      get { return _comParameters.PortName; }
    }

    public bool SupportsDataFlowEvaluation
    {
      get { return true; } // the speed limit for GX1050 is 35MB/s - some cameras woul be much slower
    }

    public DecimalValueAndRange ShutterMs
    {
      get
      {
        // units of 10 or 100 us (depends on the device)
        return new DecimalValueAndRange
               {
                 Value = (decimal)GetValue('E') * _timerResolution / 1000m,
                 Minimum = 0.003m,
                 Maximum = 1000m,
               };
      }
      set
      {
        // Requested Shutter speed given in units of 10 or 100 us (depending on the device)
        int shutterUs = (int)(value.Value * 1000 / _timerResolution);

        // convert integer to hexadecimals
        string hexVal = shutterUs.ToString("X");

        SendMessage("E=" + hexVal);
      }
    }

    public DecimalValueAndRange GainISO
    {
      // The raw register value is shown. A set truncates, so 1.7 is sent as "G=1".
      get { return new DecimalValueAndRange {Value = GetValue('G'), Minimum = 0m, Maximum = 2m}; }
      set
      {
        // convert requested value from decimal to integer 
        var intValue = (int)value.Value;
        // then convert from integer to hexadecimal number string
        string hexVal = intValue.ToString("X");

        SendMessage("G=" + hexVal);
      }
    }

    // some features are not supported for Camera Link. Bonito mentioned in [1] that:
    // The BONITO-CL-4020 supports Sony's XCAM functions that are not supported 
    // by the Prosilica GigE Vision cameras and Prosilica non-XCAM cameras.
    // [1] http://www.alliedvisiontec.com/us/products/cameras/camera-link-cameralink-hs/prosilica_gx1050cl.html#452
    public CameraSupportedFeature SupportedFeaturesWhenOpen
    {
      get
      {
        return CameraSupportedFeature.ShutterMs |
               CameraSupportedFeature.GainISO |
               CameraSupportedFeature.FPS |
               CameraSupportedFeature.AoiSize |
               CameraSupportedFeature.AoiPosition;
      }
    }

    public CameraSupportedFeature SupportedFeaturesWhenRunning
    {
      get
      {
        return CameraSupportedFeature.ShutterMs |
               CameraSupportedFeature.GainISO;
      }
    }

    public DeviceCameraInfo DeviceCameraInfo
    {
      get
      {
        return new DeviceCameraInfo(ActiveCameraDeviceBrandType.AvtCameraLink, _serialNumber.ToString(), 
                                    true, _cameraName, false, Decimal.Zero);
      }
    }

    public DecimalValueAndRange FPS
    {
      get
      {
        // get data from camera to calculate fps
        int fval = GetValue('F');
        // Register N is also written by the AOI setter, so the maximum rate depends on AOI height.
        int regTime = GetValue('D');
        int regMinTime = GetValue('N');
        int tdon = (GetValue('M') == 0) ? 0 : 1;
        decimal dTime = (GetValue('S') == 0) ? 0.000003m : 0.000001m;
        // calculate the frame time in milliseconds
        decimal tms = fval * _timerResolution / 1000m;

        return new DecimalValueAndRange
               {
                 Value = 1000 / tms,
                 Minimum = 0.01m,
                 Maximum = 1.0m / ((decimal)((regTime + 1) * (regMinTime + 1) + 1 + tdon) * dTime)
               };
      }
      set
      {
        // requested fps given in decimal number
        // convert requested value from decimal to integer and then to hexadecimal number string
        string hexVal = ((int)(1000000 / (value.Value * _timerResolution))).ToString("X");
        SendMessage("F=" + hexVal);
      }
    }

    // GX1050CL doesn't support HighSNR
    public DecimalValueAndRangeItems HighSNR
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    public Rectangle AOI
    {
      // Returns the last value set, not a camera read; before any set it is an empty rectangle.
      get { return _aoi; }
      set
      {
        // maximum height in hexadecimals
        string hexMaxHeight = (value.Height - 1).ToString("X");
        // top is converted to hexadecimals
        string hexTop = value.Top.ToString("X");
          
        SendMessage("N=" + hexMaxHeight);
        SendMessage("A=" + hexTop);

        _aoi = value;
      }
    }

    // Sensor size nine mega pixel of GX 1050CL camera is 3296 x 2472
    public Size MaxFrameSize { get { throw new NotSupportedException(); } }
    public bool IsRunning { get { throw new InvalidOperationException("Value cannot be evaluated. A frame grabber is responsible for run/stop camera."); } }
    public CameraDataFlowInfo GetEstimatedDataFlowInfo()
    {
      throw new NotSupportedException();
    }

    public void ShowConfigDialog()
    {
      throw new NotSupportedException();
    }

    public CameraSyncMode SupportedSyncModes
    {
      get { return CameraSyncMode.ExternalTrigger; }
    }

    public void SetFwBusSyncOn(bool broadcast)
    {
      // bus synchronization is not supported
      throw new NotSupportedException();
    }

    public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
    {
      // master / slave synchronization is not supported
      throw new NotSupportedException();
    }

    public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
    {
      // master / slave synchronization is not supported
      throw new NotSupportedException();
    }

    public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
    {
      // Register M also feeds the frame-time term in the FPS maximum.
      SendMessage("M=2"); 
      SendMessage("T=2"); 
    }

    public void SetSyncOff()
    {
      SendMessage("M=3");
      SendMessage("T=3");
    }

    // Issue about communication of camera link to procedure gets read of camera link camera:
    // Send "S=0d=<cr>" to the camera, it will send back 7d 63 2c 32 30 66 0d. Send this code to the Windows
    // serial port and wake up the camera.
    // (http://stackoverflow.com/questions/5243014/reading-serial-port-with-c-sharp) 
    public void OpenCamera()
    {
      // Read tag doesn't terminate
      _comPort = new ComPortAsciiWrapper(false);
      // Responses are read up to '>'.
      _comPort.Open(_comParameters, new[] { ReceivedMessageDelimiter });

      // timer resolution will varies from camera to camera
      // first time it must be initiated with any message to communicate with camera
      // because SendMessage method is parsing null as string.empty so sending empty message
      this.SendMessage("");

      if (!this.VerifyDevice())
        throw new InvalidOperationException("No AVT Camera Link camera found at specified port! Camera must be disconnected.");

      // Timer resolution comes from register K, read only after verification.
      int countValue = this.GetValue('K');
      // Integer division: K=559 gives 10 us. A K below 55 gives 0, and later shutter and FPS
      // conversions then divide by zero.
      _timerResolution = (countValue + 1) / 56; // 1/56 of the count value is the time resolution
      _serialNumber = this.GetValue('a');
    }

    public void CloseCamera()
    {
      // Safe to call repeatedly; the port is disposed once and cleared.
      if (_comPort != null)
      {
        _comPort.Dispose();
        _comPort = null;
      }
    }

    #region Private methods

    private bool VerifyDevice()
    {
      // read the camera version
      string rsp = this.GetResponse("V");

      _cameraName = this.GetCameraVersion(this.SplitToTokens(rsp));

      return _cameraName.StartsWith(SupportedCameraName);
    }

    private void SendMessage(string message)
    {
      // Fire-and-forget: no reply is read. This needs an open port.
      _comPort.SendMessage(message + SendMessageDelimiter);
    }

    private string GetResponse(string message)
    {
      // request/response messages end with Carriage return and all the responses
      // ends with CR and '>' or "FOT" so the response message is parsed with such delimiters
      var response = _comPort.GetResponseForMessage(message + SendMessageDelimiter, message + SendMessageDelimiter);

      // A null response is turned into an exception, so callers never see null.
      if (response == null)
        throw new InvalidOperationException("Camera did not respond!");

      return response;
    }

    private int GetValue(char value)
    {
      // this queries a register so V=?
      string request = value + "=?";

      string response = this.GetResponse(request);

      string[] values = this.SplitToTokens(response);

      // Exactly two CRLF-separated lines are expected: the echoed request, then the value.
      if (values.Length != 2)
        throw new ArgumentException("GetValue response has a wrong format!");

      // StartsWith is used because the echo line keeps a trailing CR.
      if (!values[0].StartsWith(request))
        throw new ArgumentException("Echoed value mismatch!");

      // second line is the result, strip leading letter and parse as hex
      return Int32.Parse(values[1].Remove(0, 1), NumberStyles.HexNumber);
    }

    /// <summary>
    /// Spliting message from delimited string to array of tokens
    /// </summary>
    /// <param name="message">String with delimited tokens</param>
    /// <returns>Tokens of string</returns>
    /// <exception cref="ArgumentException">When wrong input message</exception>
    private string[] SplitToTokens(string message)
    {
      //Throws exceptions for bad input
      if (String.IsNullOrEmpty(message))
        throw new ArgumentException("message cannot be null or empty");

      // Removing empty entries stops consecutive CRLF pairs from producing blank tokens.
      return message.Split(new[] { ValueDelimiter }, StringSplitOptions.RemoveEmptyEntries);
    }

    private string GetCameraVersion(string[] messageTokens)
    {
      // bad request/response format
      if (messageTokens[0] != "V" + SendMessageDelimiter)
        throw new ArgumentException("Bad command!");
      return messageTokens[1];
    }

    #endregion

    #endregion
  }
}
