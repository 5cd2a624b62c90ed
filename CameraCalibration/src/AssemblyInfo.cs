using System.Runtime.CompilerServices;

// The calibration maths (CalibrationMath, RT's matrix, CalibrationInfo.Positions) is shared with
// the calibration wrapper (001) and the correlation library (002).
[assembly: InternalsVisibleTo("CameraCalibration.NET")]
[assembly: InternalsVisibleTo("DigitalImageCorrelation")]
