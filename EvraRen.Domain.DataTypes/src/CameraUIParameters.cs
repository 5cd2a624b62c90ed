/*
 * Holds the camera view's display options as a plain value: seven boolean toggles (auto shutter,
 * horizontal and vertical flip, left and right rotation, hidden labels, targeter visibility) and
 * four optional targeter line positions. Every change method builds a fresh struct that copies all
 * eleven fields from the receiver and overrides either one field or the four line positions
 * together. The receiver is left untouched, so callers must keep the returned value. The struct is
 * a data contract whose members all skip default values, so false flags and null lines are left
 * out of the serialized form.
 */
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Settings;

namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// This struct represents storing of settings which belongs to
    /// camera UI, where user can change visibility of some message/info.
    /// </summary>
    [DataContract]
    public struct CameraUIParameters
    {
        /// <summary>
        /// With EmitDefaultValue off, a false flag is not written, and a member absent from the
        /// input reads back as false, so a default-constructed struct round-trips with all toggles
        /// off.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool AutoShutterEnabled;
        [DataMember(EmitDefaultValue = false)]
        public bool FlippedH;
        [DataMember(EmitDefaultValue = false)]
        public bool FlippedV;
        /// <summary>
        /// RotatedL and RotatedR are separate flags; nothing in this struct clears one when the
        /// other is set, so both can be true at once.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool RotatedL;
        [DataMember(EmitDefaultValue = false)]
        public bool RotatedR;
        [DataMember(EmitDefaultValue = false)]
        public bool LabelsHidden;
        [DataMember(EmitDefaultValue = false)]
        public bool TargeterVisible;

        /// <summary>
        /// The four targeter line positions are nullable; null means no position has been set and
        /// is omitted on serialization, which is the state ResetTargeter returns to, and only
        /// MoveTargeter gives them values.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public float? TargeterFirstVerticalLine;
        [DataMember(EmitDefaultValue = false)]
        public float? TargeterSecondVerticalLine;
        [DataMember(EmitDefaultValue = false)]
        public float? TargeterFirstHorizontalLine;
        [DataMember(EmitDefaultValue = false)]
        public float? TargeterSecondHorizontalLine;

        /// <summary>
        /// Changes the auto shutter.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        public CameraUIParameters EnableAutoShutter(bool isEnabled)
        {
            // The initializer copies every field except AutoShutterEnabled from the receiver; a
            // field added to the struct must be added here and in every sibling initializer, or
            // each call silently resets it to its default.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = isEnabled,
                FlippedH = FlippedH,
                FlippedV = FlippedV,
                RotatedL = RotatedL,
                RotatedR = RotatedR,
                LabelsHidden = LabelsHidden,
                TargeterVisible = TargeterVisible,
                TargeterFirstVerticalLine = TargeterFirstVerticalLine,
                TargeterSecondVerticalLine = TargeterSecondVerticalLine,
                TargeterFirstHorizontalLine = TargeterFirstHorizontalLine,
                TargeterSecondHorizontalLine = TargeterSecondHorizontalLine
            };

            // The returned copy is the only result; calling EnableAutoShutter without storing it
            // leaves the original unchanged, since the struct is passed and returned by value.
            return returnValue;
        }

        /// <summary>
        /// Changes the state of flip horizontal property.
        /// </summary>
        /// <param name="isFlipped">if set to <c>true</c> [is flipped].</param>
        public CameraUIParameters FlipH(bool isFlipped)
        {
            // Horizontal and vertical flips are independent, so FlipH(true) followed by
            // FlipV(true) on the result yields both set.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = AutoShutterEnabled,
                FlippedH = isFlipped,
                FlippedV = FlippedV,
                RotatedL = RotatedL,
                RotatedR = RotatedR,
                LabelsHidden = LabelsHidden,
                TargeterVisible = TargeterVisible,
                TargeterFirstVerticalLine = TargeterFirstVerticalLine,
                TargeterSecondVerticalLine = TargeterSecondVerticalLine,
                TargeterFirstHorizontalLine = TargeterFirstHorizontalLine,
                TargeterSecondHorizontalLine = TargeterSecondHorizontalLine
            };

            return returnValue;
        }

        /// <summary>
        /// Changes the state of flip vertical property.
        /// </summary>
        /// <param name="isFlipped">if set to <c>true</c> [is flipped].</param>
        public CameraUIParameters FlipV(bool isFlipped)
        {
            // Same copy pattern, with FlippedV as the only replaced field.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = AutoShutterEnabled,
                FlippedH = FlippedH,
                FlippedV = isFlipped,
                RotatedL = RotatedL,
                RotatedR = RotatedR,
                LabelsHidden = LabelsHidden,
                TargeterVisible = TargeterVisible,
                TargeterFirstVerticalLine = TargeterFirstVerticalLine,
                TargeterSecondVerticalLine = TargeterSecondVerticalLine,
                TargeterFirstHorizontalLine = TargeterFirstHorizontalLine,
                TargeterSecondHorizontalLine = TargeterSecondHorizontalLine
            };

            return returnValue;
        }

        /// <summary>
        /// Changes the state of rotated left property.
        /// </summary>
        /// <param name="isRotated">if set to <c>true</c> [is rotated].</param>
        public CameraUIParameters RotateL(bool isRotated)
        {
            // Only RotatedL is replaced; RotatedR is copied unchanged, so this call does not turn
            // off a right rotation.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = AutoShutterEnabled,
                FlippedH = FlippedH,
                FlippedV = FlippedV,
                RotatedL = isRotated,
                RotatedR = RotatedR,
                LabelsHidden = LabelsHidden,
                TargeterVisible = TargeterVisible,
                TargeterFirstVerticalLine = TargeterFirstVerticalLine,
                TargeterSecondVerticalLine = TargeterSecondVerticalLine,
                TargeterFirstHorizontalLine = TargeterFirstHorizontalLine,
                TargeterSecondHorizontalLine = TargeterSecondHorizontalLine
            };

            return returnValue;
        }

        /// <summary>
        /// Changes the state of rotated right property.
        /// </summary>
        /// <param name="isRotated">if set to <c>true</c> [is rotated].</param>
        public CameraUIParameters RotateR(bool isRotated)
        {
            // Mirror of RotateL: only RotatedR changes and RotatedL keeps its current value.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = AutoShutterEnabled,
                FlippedH = FlippedH,
                FlippedV = FlippedV,
                RotatedL = RotatedL,
                RotatedR = isRotated,
                LabelsHidden = LabelsHidden,
                TargeterVisible = TargeterVisible,
                TargeterFirstVerticalLine = TargeterFirstVerticalLine,
                TargeterSecondVerticalLine = TargeterSecondVerticalLine,
                TargeterFirstHorizontalLine = TargeterFirstHorizontalLine,
                TargeterSecondHorizontalLine = TargeterSecondHorizontalLine
            };

            return returnValue;
        }

        /// <summary>
        /// Shows or hides the labels.
        /// </summary>
        /// <param name="areHidden">if set to <c>true</c> [are hidden].</param>
        public CameraUIParameters ShowOrHideLabels(bool areHidden)
        {
            // The argument goes straight into LabelsHidden, so true hides the labels and false
            // shows them, the opposite polarity to ShowOrHideTargeter.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = AutoShutterEnabled,
                FlippedH = FlippedH,
                FlippedV = FlippedV,
                RotatedL = RotatedL,
                RotatedR = RotatedR,
                LabelsHidden = areHidden,
                TargeterVisible = TargeterVisible,
                TargeterFirstVerticalLine = TargeterFirstVerticalLine,
                TargeterSecondVerticalLine = TargeterSecondVerticalLine,
                TargeterFirstHorizontalLine = TargeterFirstHorizontalLine,
                TargeterSecondHorizontalLine = TargeterSecondHorizontalLine
            };

            return returnValue;
        }

        /// <summary>
        /// Makes the crosshair visible or hides it
        /// </summary>
        /// <param name="isVisible">True if visible</param>
        public CameraUIParameters ShowOrHideTargeter(bool isVisible)
        {
            // Here true means shown: the argument lands in TargeterVisible, whereas
            // ShowOrHideLabels takes a hidden flag.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = AutoShutterEnabled,
                FlippedH = FlippedH,
                FlippedV = FlippedV,
                RotatedL = RotatedL,
                RotatedR = RotatedR,
                LabelsHidden = LabelsHidden,
                TargeterVisible = isVisible,
                TargeterFirstVerticalLine = TargeterFirstVerticalLine,
                TargeterSecondVerticalLine = TargeterSecondVerticalLine,
                TargeterFirstHorizontalLine = TargeterFirstHorizontalLine,
                TargeterSecondHorizontalLine = TargeterSecondHorizontalLine
            };

            return returnValue;
        }

        /// <summary>
        /// Resets the crosshair
        /// </summary>
        public CameraUIParameters ResetTargeter()
        {
            // Visibility is copied, not cleared: resetting a visible targeter leaves it visible
            // while its four line positions return to null.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = AutoShutterEnabled,
                FlippedH = FlippedH,
                FlippedV = FlippedV,
                RotatedL = RotatedL,
                RotatedR = RotatedR,
                LabelsHidden = LabelsHidden,
                TargeterVisible = TargeterVisible,
                //null reset it
                TargeterFirstVerticalLine = null,
                TargeterSecondVerticalLine = null,
                TargeterFirstHorizontalLine = null,
                TargeterSecondHorizontalLine = null
            };

            return returnValue;
        }

        /// <summary>
        /// Moves the targeter.
        /// </summary>
        public CameraUIParameters MoveTargeter(float firstVerticalLine, float secondVerticalLine,
                                               float firstHorizontalLine, float secondHorizontalLine)
        {
            // All four line positions are replaced together from plain float arguments, so all
            // become non-null; no range or ordering between first and second lines is checked,
            // e.g. MoveTargeter(0.8f, 0.2f, 0.3f, 0.7f) stores the vertical pair in that order.
            var returnValue = new CameraUIParameters
            {
                AutoShutterEnabled = AutoShutterEnabled,
                FlippedH = FlippedH,
                FlippedV = FlippedV,
                RotatedL = RotatedL,
                RotatedR = RotatedR,
                LabelsHidden = LabelsHidden,
                TargeterVisible = TargeterVisible,
                TargeterFirstVerticalLine = firstVerticalLine,
                TargeterSecondVerticalLine = secondVerticalLine,
                TargeterFirstHorizontalLine = firstHorizontalLine,
                TargeterSecondHorizontalLine = secondHorizontalLine
            };

            // Visibility is kept, so moving a hidden targeter updates its lines without showing
            // it.
            return returnValue;
        }
    }
}
