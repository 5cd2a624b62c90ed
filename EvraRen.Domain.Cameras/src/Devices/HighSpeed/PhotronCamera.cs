using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Drawing;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
  internal sealed class PhotronCamera : CameraBase, IHardwareSynchronizable, IHighSpeedCamera
  {
    #region フィールド

    /// <summary>
    /// Child-device argument passed to every per-child SDK call; only child 1 is ever addressed.
    /// </summary>
    private const uint ChildNo = 1;

    /// <summary>
    /// The one variable-channel slot this class writes and reads; SetVariableFpsAndResolution
    /// writes its settings and then activates it.
    /// </summary>
    private const uint VariableChannel = 1;

    /// <summary>
    /// Detection record from InitializeAndDetectCameras, reused on every open of the device.
    /// </summary>
    private readonly PdcDetectInfo _cameraInfo;
    /// <summary>
    /// Device handle filled by PDC_OpenDeviceLV and passed to every later SDK call; it keeps its
    /// last value after the device is closed.
    /// </summary>
    private uint _deviceNo;
    /// <summary>
    /// Incremented for every grabber frame, including frames dropped while not running, so
    /// delivered frame numbers can skip; this class never resets it.
    /// </summary>
    private int _frameCount;
    private PhotronCameraGrabber _grabber;
    /// <summary>
    /// Set by CancelCameraRecording so RecordCheckerThread returns without switching to playback;
    /// cleared before each new checker thread starts.
    /// </summary>
    private bool _abortThread;
    /// <summary>
    /// Set by SetInputPort when software triggers must not be emitted and cleared only by
    /// SetSyncOff; while set, TriggerCameraRecording does nothing.
    /// </summary>
    private bool _doNotTrigger;
    /// <summary>
    /// Set in OpenCamera when function 23 reports support and cleared in CloseCamera; frame-rate
    /// and AOI code branch on it.
    /// </summary>
    private bool _variableFunctionSupported;

    /// <summary>
    /// Filled by RecordCheckerThread after a recording completes and read by RetrieveHSFrame, so
    /// frames can only be retrieved after FramesExposed has fired.
    /// </summary>
    private PdcFrameInfo _recordInfo;
    private uint _recordWidth;
    private uint _recordHeight;
    /// <summary>
    /// Reused per-frame buffer of width times height bytes, reallocated after each completed
    /// recording.
    /// </summary>
    private byte[] _recordData;

    #endregion

    public PhotronCamera(PdcDetectInfo cameraInfo)
    {
      _cameraInfo = cameraInfo;
    }

    #region 基本情報

    /// <summary>
    /// Initialises the SDK and returns one PdcDetectInfo per detected device, taken from fixed
    /// 64-slot output arrays; if no device is found, the result is an empty array.
    /// </summary>
    public static IEnumerable<PdcDetectInfo> InitializeAndDetectCameras()
    {
      uint retCode;

      if (PhotronSdk.PDC_Init(out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_Init failed!", retCode);
      }

      uint serverIp = (192u << 24) | (168u << 16) | 0;

      var deviceCodes = new uint[64];
      var tmpDeviceNos = new uint[64];
      var interfaceCodes = new uint[64];

      uint detectCount;

      if (PhotronSdk.PDC_DetectDeviceLV(2, ref serverIp, 64, 1, out detectCount, deviceCodes, tmpDeviceNos, interfaceCodes, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_DetectDeviceLV failed!", retCode);
      }

      // The result array is sized from the count the SDK reports, so entries beyond detectCount in
      // the 64-slot arrays are ignored.
      var cameraInfos = new PdcDetectInfo[detectCount];

      for (int i = 0; i < detectCount; i++)
      {
        cameraInfos[i] = new PdcDetectInfo
        {
          DeviceCode = deviceCodes[i],
          TmpDeviceNo = tmpDeviceNos[i],
          InterfaceCode = interfaceCodes[i]
        };
      }

      return cameraInfos;
    }

    /// <summary>
    /// Queries the device status on every access, so each use costs an SDK round trip; status 1 is
    /// treated as playback, the same value RecordCheckerThread sets before reading recorded memory.
    /// </summary>
    private bool IsOnPlayback
    {
      get
      {
        uint status, retCode;

        if (PhotronSdk.PDC_GetStatus(_deviceNo, out status, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetStatus failed!", retCode);
        }

        return status == 0x0001;
      }
    }

    /// <summary>
    /// Opens the device only if it is not already open, reads its name and numeric ID, and closes
    /// it again only in that case, so an open session is left untouched.
    /// </summary>
    public override DeviceCameraInfo DeviceCameraInfo
    {
      get
      {
        // Captured once so that the close at the end runs only when this getter did the open.
        var needsToOpen = !IsOpen;

        uint retCode;

        if (needsToOpen && PhotronSdk.PDC_OpenDeviceLV(_cameraInfo.DeviceCode, _cameraInfo.TmpDeviceNo, _cameraInfo.InterfaceCode, out _deviceNo, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_OpenDeviceLV failed!", retCode);
        }

        // The SDK writes the name into a 256-byte buffer passed by reference through its first
        // element.
        var nameBytes = new byte[256];
        if (PhotronSdk.PDC_GetDeviceName(_deviceNo, 0, ref nameBytes[0], out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetDeviceName failed!", retCode);
        }

        // Removing every NUL character strips the zero padding after the name, e.g. "ABC" followed
        // by 253 zero bytes becomes "ABC".
        var name = Encoding.UTF8.GetString(nameBytes).Replace("\0", null);

        uint deviceId;

        if (PhotronSdk.PDC_GetDeviceID(_deviceNo, out deviceId, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetDeviceID failed!", retCode);
        }

        if (needsToOpen && PhotronSdk.PDC_CloseDevice(_deviceNo, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_CloseDevice failed!", retCode);
        }

        // The ID is reported as its decimal string.
        return new DeviceCameraInfo(ActiveCameraDeviceBrandType.Photron, deviceId.ToString(), true, name);
      }
    }

    #endregion

    #region カメラ性能

    /// <summary>
    /// Shutter, frame rate and AOI size are always reported; gain is added when function 2 reports
    /// 0x01, and AOI position only when variable mode is active and both X and Y placement are
    /// free. Needs an open device because it uses _deviceNo.
    /// </summary>
    public override CameraSupportedFeature SupportedFeaturesWhenOpen
    {
      get
      {
        var supported = CameraSupportedFeature.ShutterMs | CameraSupportedFeature.FPS | CameraSupportedFeature.AoiSize;

        // SENシリーズはGainはサポートしない。
        char isGain;
        uint retCode;

        if (PhotronSdk.PDC_IsFunction(_deviceNo, ChildNo, 2, out isGain, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_IsFunction failed!", retCode);
        }

        if (isGain == 0x01)
        {
          supported |= CameraSupportedFeature.GainISO;
        }

        // カメラがVariable機能に対応しているか。
        if (_variableFunctionSupported)
        {
          // AOI移動対応を確認。
          uint freeFunction, ignoredUInt;
          // Only freeFunction is used; the other restriction values are all discarded into one
          // variable.
          if (PhotronSdk.PDC_GetVariableRestriction(_deviceNo, out ignoredUInt, out ignoredUInt, out ignoredUInt, out ignoredUInt, out ignoredUInt, out ignoredUInt, out freeFunction, out retCode) != 1)
          {
            throw new PhotronCameraException("PDC_GetVariableRestriction failed!", retCode);
          }

          if (((PdcVariableFreePosition)freeFunction).HasFlag(PdcVariableFreePosition.X) && ((PdcVariableFreePosition)freeFunction).HasFlag(PdcVariableFreePosition.Y))
          {
            supported |= CameraSupportedFeature.AoiPosition;
          }
        }

        return supported;
      }
    }

    /// <summary>
    /// Running and open states report the same features, and each read queries the device again.
    /// </summary>
    public override CameraSupportedFeature SupportedFeaturesWhenRunning
    {
      get { return SupportedFeaturesWhenOpen; }
    }

    #endregion

    #region プロパティ

    #region シャッター (高速度カメラ)

    /// <summary>
    /// The SDK expresses shutter as a rate, so milliseconds are 1000 divided by that rate, e.g.
    /// 2000 gives 0.5 ms.
    /// </summary>
    public override DecimalValueAndRange ShutterMs
    {
      get
      {
        uint currentFps, retCode;

        if (IsOnPlayback)
        {
          if (PhotronSdk.PDC_GetMemShutterSpeedFps(_deviceNo, ChildNo, out currentFps, out retCode) != 1)
          {
            throw new PhotronCameraException("PDC_GetMemShutterSpeedFps failed!", retCode);
          }

          // In playback the recorded shutter rate is converted to milliseconds and returned
          // without Minimum or Maximum. This differs from the live branch
          // below.
          return new DecimalValueAndRange { Value = (decimal)(1.0 / currentFps * 1000) };
        }

        if (PhotronSdk.PDC_GetShutterSpeedFps(_deviceNo, ChildNo, out currentFps, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetShutterSpeedFps failed!", retCode);
        }

        // The range comes from the supported shutter list; an empty list makes Min throw
        // InvalidOperationException.
        var shutterList = GetShutterMsList();

        return new DecimalValueAndRange
        {
          Value = (decimal)(1.0 / currentFps * 1000),
          Minimum = (decimal)shutterList.Min(),
          Maximum = (decimal)shutterList.Max()
        };
      }
      set
      {
        SetStatusFromPlaybackToLiveIfNeeded();

        // Reverses the getter's conversion and rounds to a whole rate, e.g. 0.3 ms gives 3333.33
        // and then 3333; the value is not matched against the supported list.
        var newFps = (uint)Math.Round(1.0 / ((double)value.Value * 0.001));
        uint retCode;

        if (PhotronSdk.PDC_SetShutterSpeedFps(_deviceNo, ChildNo, newFps, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_SetShutterSpeedFps failed!", retCode);
        }

        FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
      }
    }

    /// <summary>
    /// Converts each listed rate to milliseconds and sorts them in ascending order, so the fastest
    /// rate becomes the first entry, e.g. rates 1000 and 2000 give 0.5 and 1.0.
    /// </summary>
    private double[] GetShutterMsList()
    {
      var fpsArray = new uint[256];
      uint retCode;
      uint arrayValidLength;

      if (PhotronSdk.PDC_GetShutterSpeedFpsList(_deviceNo, ChildNo, out arrayValidLength, fpsArray, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_GetShutterSpeedFpsList failed!", retCode);
      }

      return fpsArray.Take((int)arrayValidLength).
                      Select(item => 1.0 / item * 1000). // fpsからshutter[ms]に変換。
                      OrderBy(item => item). // 昇順。
                      ToArray();
    }

    #endregion

    #region Gain [倍] (高速度カメラ)

    /// <summary>
    /// Reports the sensor gain mode as a zero-based value, e.g. mode 3 is reported as 2; the
    /// maximum is the count of PdcSensorGainMode values minus one.
    /// </summary>
    public override DecimalValueAndRange GainISO
    {
      get
      {
        uint currentGain, retCode;

        if (PhotronSdk.PDC_GetSensorGainMode(_deviceNo, ChildNo, out currentGain, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetSensorGainMode failed!", retCode);
        }

        return new DecimalValueAndRange
        {
          Value = currentGain - 1, // 列挙値はゲイン値+1であるため。
          Minimum = 0,
          Maximum = Enum.GetValues(typeof(PdcSensorGainMode)).Length - 1
        };
      }
      set
      {
        SetStatusFromPlaybackToLiveIfNeeded();

        // The value is rounded before the +1 offset, e.g. 1.6 becomes 2 and is sent as mode 3.
        var newGain = (uint)Math.Round(value.Value) + 1; // 列挙値はゲイン値+1であるため。
        uint retCode;

        if (PhotronSdk.PDC_SetSensorGainMode(_deviceNo, ChildNo, newGain, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_SetSensorGainMode failed!", retCode);
        }

        FirePropertyChanged(LiveCameraPropertyName.GainISO);
      }
    }

    #endregion

    #region フレームレート FPS

    /// <summary>
    /// In playback, returns the recorded rate without a range. In live mode, the current rate comes
    /// from the variable channel or the fixed record rate. The minimum is the lowest listed rate,
    /// and in variable mode the maximum is capped by the rate the current AOI size allows.
    /// </summary>
    protected override DecimalValueAndRange GetFps()
    {
      uint currentFps, retCode;

      if (IsOnPlayback)
      {
        if (PhotronSdk.PDC_GetMemRecordRate(_deviceNo, ChildNo, out currentFps, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetMemRecordRate failed!", retCode);
        }

        return new DecimalValueAndRange { Value = (decimal)currentFps };
      }

      if (_variableFunctionSupported)
      {
        uint ignoredUInt;

        // Only the frame-rate output is used here; the size and position outputs are discarded.
        if (PhotronSdk.PDC_GetVariableChannelInfo(
              _deviceNo,
              VariableChannel,
              out currentFps,
              out ignoredUInt,
              out ignoredUInt,
              out ignoredUInt,
              out ignoredUInt,
              out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetVariableChannelInfo failed!", retCode);
        }
      }
      else
      {
        if (PhotronSdk.PDC_GetRecordRate(_deviceNo, ChildNo, out currentFps, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetRecordRate failed!", retCode);
        }
      }

      // An empty list makes Min throw InvalidOperationException.
      var fpsArray = GetFpsList();
      var minFps = fpsArray.Min();

      uint maxFps;

      if (_variableFunctionSupported)
      {
        // 最大FPSは解像度に依存するため確認が必要。
        uint maxRate;
        // Reading AOI queries the device again, including the playback status check.
        var region = AOI;

        if (PhotronSdk.PDC_GetVariableMaxRate(_deviceNo, (uint) region.Width, (uint) region.Height, out maxRate, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetVariableMaxRate failed!", retCode);
        }

        // This keeps the highest listed rate up to maxRate, which relies on the list being
        // ascending. Last throws if no listed rate is up to maxRate.
        maxFps = fpsArray.Last(item => item <= maxRate);
      }
      else
      {
        maxFps = fpsArray.Max();
      }

      return new DecimalValueAndRange
      {
        Value = currentFps,
        Minimum = minFps,
        Maximum = maxFps
      };
    }

    /// <summary>
    /// Snaps the request to the nearest supported rate, e.g. with 500, 1000 and 2000 a request of
    /// 1400 picks 1000, because the distances are 900, 400 and 600.
    /// </summary>
    protected override void SetFpsToCamera(decimal fps)
    {
      SetStatusFromPlaybackToLiveIfNeeded();

      // 指定された値に一番近い値を採用。
      var newFps = GetFpsList().MinBy(val => Math.Abs(val - fps));

      if (_variableFunctionSupported)
      {
        var region = AOI;
        // In variable mode the whole channel is rewritten, keeping the current AOI so that only
        // the rate changes.
        SetVariableFpsAndResolution(newFps, (uint) region.Width, (uint) region.Height, (uint) region.X, (uint) region.Y);
      }
      else
      {
        uint retCode;

        if (PhotronSdk.PDC_SetRecordRate(_deviceNo, ChildNo, newFps, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_SetRecordRate failed!", retCode);
        }
      }

      FirePropertyChanged(LiveCameraPropertyName.FPS);
    }

    /// <summary>
    /// Copies the first listCount entries of a 256-slot buffer, in the order the SDK returns them;
    /// the variable or fixed list is used depending on the mode.
    /// </summary>
    private uint[] GetFpsList()
    {
      var fpsArray = new uint[256];
      uint retCode;
      uint listCount;

      if (_variableFunctionSupported)
      {
        if (PhotronSdk.PDC_GetVariableRecordRateList(_deviceNo, ChildNo, out listCount, fpsArray, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetVariableRecordRateList failed!", retCode);
        }
      }
      else
      {
        if (PhotronSdk.PDC_GetRecordRateList(_deviceNo, ChildNo, out listCount, fpsArray, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetRecordRateList failed!", retCode);
        }
      }

      return fpsArray.Take((int)listCount).ToArray();
    }

    #endregion

    #region AoiSize (高速度カメラ)

    /// <summary>
    /// Playback reports the recorded resolution at position 0,0; variable mode reports size and
    /// position from the channel; fixed mode reports the set resolution at 0,0.
    /// </summary>
    public override Rectangle AOI
    {
      get
      {
        uint width, height, xPos, yPos;
        uint retCode;

        if (IsOnPlayback)
        {
          if (PhotronSdk.PDC_GetMemResolution(_deviceNo, ChildNo, out width, out height, out retCode) != 1)
          {
            throw new PhotronCameraException("PDC_GetMemResolution failed!", retCode);
          }

          xPos = yPos = 0;
        }
        else
        {
          if (_variableFunctionSupported)
          {
            uint ignoredUInt;

            if (PhotronSdk.PDC_GetVariableChannelInfo(_deviceNo, VariableChannel, out ignoredUInt, out width, out height, out xPos, out yPos, out retCode) != 1)
            {
              throw new PhotronCameraException("PDC_GetVariableChannelInfo failed!", retCode);
            }
          }
          else
          {
            if (PhotronSdk.PDC_GetResolution(_deviceNo, ChildNo, out width, out height, out retCode) != 1)
            {
              throw new PhotronCameraException("PDC_GetResolution failed!", retCode);
            }

            xPos = yPos = 0;
          }
        }

        return new Rectangle((int)xPos, (int)yPos, (int)width, (int)height);
      }
      // Leaves playback first. Variable mode snaps the rectangle to the device grid and re-checks
      // the rate. Fixed mode picks the closest supported resolution and ignores the requested
      // position. PropertyChanged fires in every case.
      set
      {
        SetStatusFromPlaybackToLiveIfNeeded();

        if (_variableFunctionSupported)
        {
          uint width, height, xPos, yPos;
          uint retCode;

          // AOI移動対応を確認。
          uint widthStep, heightStep, xPosStep, yPosStep, minWidth, minHeight, freeFunction;
          if (PhotronSdk.PDC_GetVariableRestriction(
                _deviceNo,
                out widthStep,
                out heightStep,
                out xPosStep,
                out yPosStep,
                out minWidth,
                out minHeight,
                out freeFunction,
                out retCode) != 1)
          {
            throw new PhotronCameraException("PDC_GetVariableRestriction failed!", retCode);
          }

          // Variable機能をサポートしている場合。
          xPos = (uint)value.X - ((uint)value.X % xPosStep);
          // Each position is rounded down to a multiple of its step, e.g. X 103 with step 8
          // becomes 96.
          yPos = (uint)value.Y - ((uint)value.Y % yPosStep);

          // Width and height are rounded down to their steps and then raised to the minimum, e.g.
          // width 250 with step 16 becomes 240, and 24 with minimum 32 becomes 32.
          width = (uint)value.Width - ((uint)value.Width % widthStep);
          width = Math.Max(width, minWidth);

          height = (uint)value.Height - ((uint)value.Height % heightStep);
          height = Math.Max(height, minHeight);

          // The resolution is changed first in value, and the frame rate is then checked against
          // what the new size allows. The old rate is kept if it does not exceed maxRate;
          // otherwise the highest listed rate up to maxRate is used.
          var oldFps = (uint)GetFps().Value;
          // GetFps runs before the channel is rewritten, so oldFps is the rate currently in
          // effect.
          var fpsList = GetFpsList();

          uint maxRate;

          if (PhotronSdk.PDC_GetVariableMaxRate(
                _deviceNo,
                width,
                height,
                out maxRate,
                out retCode) != 1)
          {
            throw new PhotronCameraException("PDC_GetVariableMaxRate failed!", retCode);
          }

          // For example, an old rate of 2000 with maxRate 1500 and the list 500, 1000, 2000 gives
          // 1000; if no listed rate is at or below maxRate, Last throws.
          var newFps = oldFps <= maxRate ? oldFps : fpsList.Last(item => item <= maxRate);

          SetVariableFpsAndResolution(newFps, width, height, xPos, yPos);
        }
        else
        {
          // Each list entry packs the width in its upper 16 bits and the height in its lower 16
          // bits, e.g. (1280 << 16) | 960 stands for 1280 x 960.
          var resolutionList = new uint[256];
          uint retCode;
          uint resolutionListCount;

          if (PhotronSdk.PDC_GetResolutionList(_deviceNo, ChildNo, out resolutionListCount, resolutionList, out retCode) != 1)
          {
            throw new PhotronCameraException("PDC_GetResolutionList failed!", retCode);
          }

          uint? nearestWidth = null, nearestHeight = null;

          // カメラのサポート解像度リストから、ROIに最も近い解像度を採用。
          for (int i = 0; i < resolutionListCount; i++)
          {
            var currentWidth = (uint)((resolutionList[i] >> 16) & 0xFFFF);
            var currentHeight = resolutionList[i] & 0xFFFF;

            // The distance is the sum of the width and height differences, and using <= lets a
            // later entry win a tie. For example, a request of 1000 x 700 picks 1024 x 512 (24 +
            // 188) over 1024 x 1024 (24 + 324).
            if (!nearestWidth.HasValue ||
                Math.Abs(value.Width - currentWidth) + Math.Abs(value.Height - currentHeight) <=
                Math.Abs(value.Width - nearestWidth.Value) + Math.Abs(value.Height - nearestHeight.Value))
            {
              nearestWidth = currentWidth;
              nearestHeight = currentHeight;
            }
          }

          // With an empty list no resolution is set, but PropertyChanged still fires below.
          if (nearestWidth.HasValue && PhotronSdk.PDC_SetResolution(_deviceNo, ChildNo, nearestWidth.Value, nearestHeight.Value, out retCode) != 1)
          {
            throw new PhotronCameraException("PDC_SetResolution failed!", retCode);
          }
        }

        FirePropertyChanged(LiveCameraPropertyName.AOI);
      }
    }

    /// <summary>
    /// Writes rate, size and position into the channel and then activates that channel; both calls
    /// are needed for new values to take effect.
    /// </summary>
    private void SetVariableFpsAndResolution(uint fps, uint width, uint height, uint xPos, uint yPos)
    {
      if (!_variableFunctionSupported)
      {
        throw new PhotronCameraException("Variable function is not supported by the camera!");
      }

      uint retCode;

      if (PhotronSdk.PDC_SetVariableChannelInfo(_deviceNo, VariableChannel, fps, width, height, xPos, yPos, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetVariableChannelInfo failed!", retCode);
      }

      if (PhotronSdk.PDC_SetVariableChannel(_deviceNo, VariableChannel, 1, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetVariableChannel failed!", retCode);
      }
    }

    #endregion

    #endregion

    #region カメラデバイスの操作

    /// <summary>
    /// Order matters. The grabber is created with the new handle, and the maximum frame size is
    /// read next. In the variable branch, GetFps and AOI run before _variableFunctionSupported is
    /// set, so they read the fixed rate and resolution at 0,0, and those values seed the variable
    /// channel. The flag has to be set just before SetVariableFpsAndResolution, because that method
    /// refuses to run without it.
    /// </summary>
    public override void OpenCamera()
    {
      if (IsOpen)
      {
        throw new PhotronCameraException("Camera device is already open!");
      }

      uint retCode;

      if (PhotronSdk.PDC_OpenDeviceLV(_cameraInfo.DeviceCode, _cameraInfo.TmpDeviceNo, _cameraInfo.InterfaceCode, out _deviceNo, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_OpenDeviceLV failed!", retCode);
      }

      _grabber = new PhotronCameraGrabber(_deviceNo);
      _grabber.IdentifiedProgressChanged += Grabber_IdentifiedProgressChanged;

      // 最大解像度を取得。
      uint maxWidth, maxHeight;

      if (PhotronSdk.PDC_GetMaxResolution(_deviceNo, ChildNo, out maxWidth, out maxHeight, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_GetMaxResolution failed!", retCode);
      }

      MaxFrameSize = new Size((int)maxWidth, (int)maxHeight);

      // Variable機能の確認。
      char isVariable;

      if (PhotronSdk.PDC_IsFunction(_deviceNo, ChildNo, 23, out isVariable, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_IsFunction failed!", retCode);
      }

      if (isVariable == 0x01)
      {
        // 設定情報のリセット。
        var fps = GetFps();
        var region = AOI;

        _variableFunctionSupported = true;
        SetVariableFpsAndResolution((uint)fps.Value, (uint)region.Width, (uint)region.Height, (uint)region.X, (uint)region.Y);
      }

      // IsOpen becomes true only after every step above has succeeded.
      IsOpen = true;
    }

    /// <summary>
    /// The grabber was created with this handle, so it is disposed before the handle is closed; the
    /// variable flag is then cleared so a later open detects support again.
    /// </summary>
    public override void CloseCamera()
    {
      if (!IsOpen)
      {
        throw new PhotronCameraException("Camera device is not open!");
      }

      if (_grabber != null)
      {
        _grabber.Dispose();
        _grabber = null;
      }

      uint retCode;

      if (PhotronSdk.PDC_CloseDevice(_deviceNo, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_CloseDevice failed!", retCode);
      }

      _variableFunctionSupported = false;
      IsOpen = false;
    }

    /// <summary>
    /// Leaves playback before the grabber starts, and IsRunning is set only after Start returns.
    /// </summary>
    protected override void OnRequestStart()
    {
      SetStatusFromPlaybackToLiveIfNeeded();

      _grabber.Start();

      IsRunning = true;
    }

    /// <summary>
    /// IsRunning is cleared after the grabber stops; the frame handler drops any frame that arrives
    /// once IsRunning is false.
    /// </summary>
    protected override void OnRequestStop()
    {
      _grabber.Stop();

      IsRunning = false;
    }

    /// <summary>
    /// Nothing extra to release here; the device and grabber are released in CloseCamera.
    /// </summary>
    protected override void Release()
    {
    }

    #endregion

    #region IHardwareSyncableCamera

    /// <summary>
    /// Only external trigger and master/slave are offered; SetFwBusSyncOn always throws.
    /// </summary>
    public CameraSyncMode SupportedSyncModes
    {
      get
      {
        return CameraSyncMode.ExternalTrigger
          | CameraSyncMode.MasterSlave;
      }
    }

    public void SetFwBusSyncOn(bool broadcast)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Any output pin other than 1 or 2 falls back to port 1, and polarity selects between modes
    /// 0x01 and 0x02. When software triggers are disallowed, the other port is set to 0x05 as a
    /// no-op, e.g. pin 3 uses port 1 and parks port 2.
    /// </summary>
    public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
    {
      SetStatusFromPlaybackToLiveIfNeeded();

      var outPort = (masterPars.PinNumber >= 1 && masterPars.PinNumber <= 2)
        ? masterPars.PinNumber
        : 1;
      var outMode = (uint)(masterPars.PinPolarity ? 0x01 : 0x02);
      uint retCode;

      if (PhotronSdk.PDC_SetExternalOutMode(_deviceNo, (uint)outPort, outMode, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalOutMode failed!", retCode);
      }

      if (!slavePars.EmitSwTriggerToHighspeedCameras) // 高速度カメラへのトリガー発信が禁止であれば明示的に no-op にしておくのが良いと思われる
      {
        var outPortSecond = (outPort == 2) ? 1 : 2; // 反対のポートを選んでno-opとして使う。
        if (PhotronSdk.PDC_SetExternalOutMode(_deviceNo, (uint)outPortSecond, 0x05, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_SetExternalOutMode failed!", retCode);
        }
      }
    }

    /// <summary>
    /// After SetInputPort sets up the physical input, port number 3 receives the rising- or
    /// falling-edge mode; SetSyncOff uses the same port 3 call for its record-start-disabled mode.
    /// </summary>
    public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
    {
      SetInputPort(slavePars);

      var inMode = (uint)(slavePars.RisingNotFalling ? 0x02 : 0x03);
      uint retCode;

      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, 3, inMode, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }
    }

    /// <summary>
    /// 外部トリガーを基点として高速度カメラの録画を開始する（＝実質的にはマスター相当で使用し、校正されたスレーブは高速度カメラとする）。
    /// </summary>
    public void SetExternalSyncOn(SlaveCameraTriggerParameters extPars)
    {
      // Same sequence as SetSlaveSyncOn, but with modes 0x04 and 0x05 on port 3.
      SetInputPort(extPars);
      var inMode = (uint)(extPars.RisingNotFalling ? 0x04 : 0x05);
      uint retCode;

      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, 3, inMode, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }
    }

    /// <summary>
    /// Leaves playback and disables both inputs. It then enables the chosen pin (1 or 2, otherwise
    /// 1) with an edge mode and parks the other pin with mode 0x08. _doNotTrigger is only ever set
    /// here; passing EmitSwTriggerToHighspeedCameras true later does not clear it, and only
    /// SetSyncOff does.
    /// </summary>
    private void SetInputPort(SlaveCameraTriggerParameters extPars)
    {
      SetStatusFromPlaybackToLiveIfNeeded();

      InvalidateInputPorts();

      // 片方はNo.0 (=無効)にすると、もう一方を有効にしても認識されません。
      var inPort = (extPars.InputPinNumber >= 1 && extPars.InputPinNumber <= 2)
        ? extPars.InputPinNumber
        : 1;
      var inMode = (uint)(extPars.RisingNotFalling ? 0x0C : 0x0D);
      uint retCode;

      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, (uint)inPort, inMode, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }

      var inPortSecond = (inPort == 2) ? 1 : 2; // 反対のポートを選んでno-opとして使う。
      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, (uint)inPortSecond, 0x08, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }

      if (!extPars.EmitSwTriggerToHighspeedCameras)
      {
        _doNotTrigger = true;
      }
    }

    /// <summary>
    /// Restores the default routing: output port 1 to mode 1, output port 2 parked at 0x05,
    /// record-start input disabled, then both inputs disabled and set back to their default modes
    /// before the software-trigger block is lifted.
    /// </summary>
    public void SetSyncOff()
    {
      SetStatusFromPlaybackToLiveIfNeeded();

      uint retCode;

      // 1: 外部発光モードの出力ポート番号
      // 2: フレームごとの信号出力モードを停止（0x01）
      if (PhotronSdk.PDC_SetExternalOutMode(_deviceNo, 1, 1, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalOutMode failed!", retCode);
      }

      if (PhotronSdk.PDC_SetExternalOutMode(_deviceNo, 2, 0x05, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalOutMode failed!", retCode);
      }

      // 外部入力モードを録画開始禁止（0x01）に変更。
      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, 3, 0x01, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }

      InvalidateInputPorts();

      // 外部入力ポート1、外部入力ポート2が入力値を取得するモードを変更。
      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, 1, 0x0C, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }

      // 外部入力ポート2
      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, 2, 0x08, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }

      _doNotTrigger = false;
    }

    /// <summary>
    /// Sets both input ports to 0x06; SetInputPort and SetSyncOff call this before enabling any
    /// port.
    /// </summary>
    private void InvalidateInputPorts()
    {
      uint retCode;

      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, 1, 0x06, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }

      if (PhotronSdk.PDC_SetExternalInMode(_deviceNo, 2, 0x06, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetExternalInMode failed!", retCode);
      }
    }

    #endregion

    #region IHighSpeedCamera

    /// <summary>
    /// Reads the device's maximum frame count on every access.
    /// </summary>
    public int MaxSequenceLength
    {
      get
      {
        uint length, ignoredUInt, retCode;

        if (PhotronSdk.PDC_GetMaxFrames(_deviceNo, ChildNo, out length, out ignoredUInt, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetMaxFrames failed!", retCode);
        }

        return (int)length;
      }
    }

    /// <summary>
    /// Chooses the trigger mode from where the pre-trigger falls, using a System variant only when
    /// the sequence uses the full memory. endFrame is the number of post-trigger frames, e.g. 1000
    /// frames with 500 pre-trigger frames gives the mid mode and endFrame 500. Because the midpoint
    /// uses integer division, 1001 frames with 500 pre-trigger frames also counts as mid.
    /// </summary>
    public void ReadyCameraRecording(int sequenceLength, int preTriggerLength)
    {
      SetStatusFromPlaybackToLiveIfNeeded();

      var maxFrameNum = MaxSequenceLength;
      var endFrame = sequenceLength - preTriggerLength;
      PdcTriggerMode triggerMode;

      if (preTriggerLength == 0)
      {
        triggerMode = (sequenceLength == maxFrameNum ? PdcTriggerMode.EndToEndSystem : PdcTriggerMode.EndToEndImageProcess);
      }
      else if (preTriggerLength == (sequenceLength / 2))
      {
        triggerMode = (sequenceLength == maxFrameNum ? PdcTriggerMode.MidToEndSystem : PdcTriggerMode.MidToEndImageProcess);
      }
      else if (preTriggerLength == sequenceLength)
      {
        triggerMode = (sequenceLength == maxFrameNum ? PdcTriggerMode.HeadToEndSystem : PdcTriggerMode.EndToEndImageProcess);
        // When the pre-trigger length equals the whole sequence, endFrame would be 0, so it is
        // raised to 1.
        endFrame += 1;
      }
      else
      {
        triggerMode = (sequenceLength == maxFrameNum ? PdcTriggerMode.ExternalTriggerSystem : PdcTriggerMode.EndToEndImageProcess);
      }

      uint retCode;

      if (PhotronSdk.PDC_SetTriggerMode(_deviceNo, (uint)triggerMode, (uint)endFrame, (uint)sequenceLength, ChildNo, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetTriggerMode failed!", retCode);
      }

      if (PhotronSdk.PDC_SetRecReady(_deviceNo, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetRecReady failed!", retCode);
      }

      // トリガー待ち受け状態になるまで待つ。
      while (true)
      {
        uint status;

        if (PhotronSdk.PDC_GetStatus(_deviceNo, out status, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetStatus failed!", retCode);
        }

        if (status == 0x0002 || //トリガ待ち局面
            status == 0x0008)   //システムトリガ待ち局面
        {
          break;
        }

        Thread.Sleep(10);
      }

      // Cleared before the checker thread starts, so an earlier cancel cannot stop this
      // recording's completion handling.
      _abortThread = false;

      // A new Thread is foreground by default, so it keeps polling until the status leaves the
      // waiting states.
      var threadHandle = new Thread(RecordCheckerThread);
      threadHandle.Start();

      // Only EndToEndSystem skips the endless trigger; every other mode arms it and waits, again
      // polling every 10 ms with no timeout, for the sub-trigger or system-trigger wait state.
      if (triggerMode == PdcTriggerMode.EndToEndSystem)
      {
        return;
      }

      //エンドレストリガをかける
      if (PhotronSdk.PDC_SetEndless(_deviceNo, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetEndless failed!", retCode);
      }

      // エンドレストリガがかかるまで待つ
      while (true)
      {
        uint status;

        if (PhotronSdk.PDC_GetStatus(_deviceNo, out status, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetStatus failed!", retCode);
        }

        if (status == 0x0004 || //サブトリガ待ち局面
            status == 0x0008)   //システムトリガ待ち局面
        {
          break;
        }

        Thread.Sleep(10);
      }
    }

    /// <summary>
    /// Sends a software trigger unless SetInputPort has blocked software triggers.
    /// </summary>
    public void TriggerCameraRecording()
    {
      if (_doNotTrigger)
      {
        return;
      }

      uint retCode;

      if (PhotronSdk.PDC_TriggerIn(_deviceNo, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_TriggerIn failed!", retCode);
      }
    }

    /// <summary>
    ///   RecordCheckerThreadは、撮影状態の確認をして、撮影完了後にサマリを呼ぶ（サマリは内部でイベントを発生させる）。
    /// </summary>
    private void RecordCheckerThread()
    {
      // Polls every 10 ms until the status leaves all three waiting states. Then it makes sure the
      // camera is in playback, stores the recorded frame info and resolution, resizes the frame
      // buffer, enables burst transfer when function 32 reports support, and raises FramesExposed
      // on this thread.
      uint status, retCode;

      while (true)
      {
        if (PhotronSdk.PDC_GetStatus(_deviceNo, out status, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_GetStatus failed!", retCode);
        }

        if (status != 0x0002 && //トリガ待ち
            status != 0x0004 && //サブトリガ待ち
            status != 0x0008)   //システム時トリガ待ち
        {
          break;
        }

        // 撮影中、トリガ待ち受け中
        Thread.Sleep(10);
      }

      // 「停止」が内部のステータス変更が原因ならもう終わり。
      if (_abortThread)
      {
        return;
      }

      // 「撮影完了」「エンドレス高速トリガ時の動画保存完了」「録画停止（ステータス変更）」が原因で終了処理に入ってきている可能性あり。
      if (status != 0x0001) // 運が悪いと「撮影完了」「録画停止」の直後に通り抜けてしまうかも。
      {
        if (PhotronSdk.PDC_SetStatus(_deviceNo, 0x0001, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_SetStatus failed!", retCode);
        }
      }

      if (PhotronSdk.PDC_GetMemFrameInfo(_deviceNo, ChildNo, out _recordInfo, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_GetMemFrameInfo failed!", retCode);
      }

      if (PhotronSdk.PDC_GetMemResolution(_deviceNo, ChildNo, out _recordWidth, out _recordHeight, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_GetMemResolution failed!", retCode);
      }

      // One byte per pixel, matching the copy length RetrieveHSFrame uses.
      _recordData = new byte[_recordWidth * _recordHeight];

      char enableChangeBurstTransferMode;

      if (PhotronSdk.PDC_IsFunction(_deviceNo, ChildNo, 32, out enableChangeBurstTransferMode, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_IsFunction failed!", retCode);
      }

      if (enableChangeBurstTransferMode == 0x01)
      {
        // 高速度で転送するモード(全フレーム転送の場合はなくても影響なし、画線転送モードの場合は高速転送可能)
        if (PhotronSdk.PDC_SetBurstTransfer(_deviceNo, 1, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_SetBurstTransfer failed!", retCode);
        }
      }

      // Handlers run on the checker thread, not the caller's thread, and receive the recorded
      // frame count.
      FramesExposed?.Invoke(this, new FramesExposedEventArgs((int)_recordInfo.RecordedFrames));
    }

    /// <summary>
    /// The flag is set before the status change so that the checker thread, once it stops waiting,
    /// sees it and returns without switching to playback or raising FramesExposed.
    /// </summary>
    public void CancelCameraRecording()
    {
      _abortThread = true;

      uint retCode;
      if (PhotronSdk.PDC_SetStatus(_deviceNo, 0x0000, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetStatus failed!", retCode);
      }
    }

    /// <summary>
    /// Switches to playback if needed and reads one recorded frame. The index is relative to the
    /// recording start, e.g. Start 100 and frameNum 5 reads memory frame 105. The shared buffer is
    /// then copied into a new counted frame that is returned to the caller.
    /// </summary>
    public CountedRef<CameraFrameData> RetrieveHSFrame(int frameNum)
    {
      uint retCode;

      if (!IsOnPlayback && PhotronSdk.PDC_SetStatus(_deviceNo, 0x0001, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_SetStatus failed!", retCode);
      }

      if (PhotronSdk.PDC_GetMemImageData(_deviceNo, ChildNo, _recordInfo.Start + frameNum, 0x08, _recordData, out retCode) != 1)
      {
        throw new PhotronCameraException("PDC_GetMemImageData failed!", retCode);
      }

      var frame = CameraFrameData.CreateCountedRef((int)_recordWidth, (int)_recordHeight, false);
      Array.Copy(_recordData, frame.Value.Data, _recordWidth * _recordHeight);

      return frame;
    }

    #endregion

    #region 独自のイベント通知

     public event EventHandler<FramesExposedEventArgs> FramesExposed;

    #endregion

    #region 内部実装

    /// <summary>
    /// Status 0 is the live state this class switches to before changing settings or arming;
    /// nothing is done when the camera is already live.
    /// </summary>
    private void SetStatusFromPlaybackToLiveIfNeeded()
    {
      if (IsOnPlayback)
      {
        uint retCode;
        if (PhotronSdk.PDC_SetStatus(_deviceNo, 0x0000, out retCode) != 1)
        {
          throw new PhotronCameraException("PDC_SetStatus failed!", retCode);
        }
      }
    }

    /// <summary>
    /// Time and counter are taken before the IsRunning check so that capture times stay as close to
    /// arrival as possible. AOI is queried for each frame to size the copy, and the using block
    /// releases this method's reference once the frame event handlers return.
    /// </summary>
    private void Grabber_IdentifiedProgressChanged(object sender, IdentifiedProgressEventArgs e)
    {
      var captureTime = DateTime.Now;
      var captureMicroSec = PerfCounter.Instance.Seconds;

      _frameCount++;

      // すでに停止要求が来ている場合(つまり後始末中)には、取得フレームに対する処理を行わずに終わる。
      if (!IsRunning)
      {
        return;
      }

      var info = new CameraFrameInfo(_frameCount, captureTime, captureMicroSec);
      var region = AOI;

      using (var image = CameraFrameData.CreateCountedRef(region.Width, region.Height, false))
      {
        Array.Copy(_grabber.CurrentFrameData, image.Value.Data, region.Width * region.Height);
        FireNewFrameEvent(new CameraSingleFrameEventArgs(info, image));
      }
    }

    #endregion
  }
}
