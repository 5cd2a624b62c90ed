/*
 * Plain data holders for calibration views. One holds keypoints as parallel pixel and millimetre
 * coordinate arrays with tags and an origin; the other holds the description, time, file path,
 * error and spacing of one calibration frame.
 */
using System;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Presenter.Windows.Views
{
    public class CoordinateSystemKeypoints
    {
        public  DoublePoint[]   PointCoordinatesPx  {  get; set; }

        public  DoublePoint[]   PointCoordinatesMm  {  get; set; }

        public  string[]        PointTags           {  get; set; }

        public  DoublePoint     OriginPosition      {  get; set; }

        /// <summary>
        /// Emptiness is judged by the pixel array alone.
        /// </summary>
        public  bool            AreEmpty            => PointCoordinatesPx.Length == 0;

        /// <summary>
        /// True when at least one millimetre point reports IsValid; an empty array gives false.
        /// </summary>
        public  bool            AreAnyMmCoordinatesDefined => PointCoordinatesMm.Any(item => item.IsValid);

        public bool AreReference { get; set; } = false;
    }

    public class CalibrationFrameDescriptionInfo
    {
        /// <summary>
        /// Text fields start empty, Time starts at the local creation time, and the error and
        /// spacing both start at -1.
        /// </summary>
        public CalibrationFrameDescriptionInfo(int frameId)
        {
            FrameId     = frameId;
            Description = "";
            Time        = DateTime.Now;
            FilePath    = "";
            ErrorPx     = -1;
            SpacingMm   = -1;
        }

        public int      FrameId     { get; private set; }

        public string   Description { get; set; }

        public DateTime Time        { get; set; }

        public string   FilePath    { get; set; }

        public double   ErrorPx     { get; set; }

        public double   SpacingMm   { get; set; }
    }
}
