using System.ComponentModel;
using System.Runtime.CompilerServices;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
    public struct Width
    {
        public PointD StartPoint;
        public PointD EndPoint;
        public double Distance;
    }

    [TypeConverter(typeof(DisplayNameEnumCoverter))]
    public enum CorrelationInterpolation
    {
        Linear = 0x1,
        Cubic = 0x2,
        Lanczos = 0x4,
        BSpline = 0x5,
        /// <summary>
        /// The name settings and callers use for BSpline.
        /// </summary>
        [Browsable(false)]
        Spline = BSpline,
    }

    [TypeConverter(typeof(DisplayNameEnumCoverter))]
    public enum CorrelationSpeed
    {
        /// <summary>
        /// FastestGpu is declared first but has the largest value, so ordering by value puts it
        /// after Slow.
        /// </summary>
        FastestGpu = 0x5,
        Fastest = 0x0,
        Fast = 0x1,
        Normal = 0x2,
        Slow = 0x3,
        /// <summary>
        /// The name callers use for FastestGpu. No GPU is supported here (SequenceCorrelator2D).
        /// </summary>
        [Browsable(false)]
        Gpu = FastestGpu,
    }

    [TypeConverter(typeof(DisplayNameEnumCoverter))]
    public enum CorrelatedParameters
    {
        /// <summary>
        /// Values are built from bit flags: 0x10 and 0x20 translate X and Y, 0x01 scales X, 0x08
        /// scales Y, and 0x02 and 0x04 shear. For example, ScaleAndTranslate 0x39 = 0x30|0x01|0x08,
        /// and FullAffine 0x3F holds all six.
        /// </summary>
        TranslateX = 0x10,
        TranslateY = 0x20,
        Translate = 0x30,
        ScaleXAndTranslateX = 0x11,
        ScaleYAndTranslateY = 0x28,
        ScaleXAndTranslateAll = 0x31,
        ScaleYAndTranslateAll = 0x38,
        ScaleAndTranslate = 0x39,
        [Browsable(false)]
        SheerXAndTranslateX = 0x12,
        [Browsable(false)]
        SheerYAndTranslateY = 0x24,
        FullAffine = 0x3F,
        /// <summary>
        /// FullPerspective sets two further bits above the six affine ones.
        /// </summary>
        FullPerspective = 0xFF,
        /// <summary>
        /// Translation is Translate; Rotation adds one rigid rotation angle, a bit above the eight
        /// of FullPerspective, so Translation | Rotation moves and turns the template rigidly.
        /// </summary>
        [Browsable(false)]
        Translation = Translate,
        Rotation = 0x100,
        /// <summary>
        /// Translation | Rotation under a name of its own, so that settings holding it (005's
        /// width correlation) can be written as XML.
        /// </summary>
        TranslateAndRotate = Translate | Rotation,
    }

    public interface ISaveable
    {
        void Save(string path);
        void Load(string path);
    }

    public static partial class PatternAnalyzer
    {
        /// <summary>
        /// The names callers use stand for the same five levels, worst to best after Undetermined;
        /// Excellent is one level above High.
        /// </summary>
        public enum Quality
        {
            Undetermined, None, Low, Medium, High,
            Unknown = Undetermined,
            NotComputed = Undetermined,
            Unusable = None,
            Poor = Low,
            Warning = Low,
            Fair = Medium,
            Good = High,
            Excellent = 5,
        }
    }

    public enum Side
    {
        Left, Right
    }

    public enum TensorType
    {
        RightCauchyGreenDeformation_C = 0,
        LeftCauchyGreenDeformation_B = 1,
        CauchyFingerDeformation_c = 2,
        LagrangianFiniteStrain_E = 3,
        EulerianAlmansiFiniteStrain_e = 4,
        BiotStrain = 5,
        TrueStrain = 6,
        AlmansiStrain = 7,

    }

    public enum CorrelationLossGuard
    {
        Disabled,
        OneHorizontal,
        TwoHorizontal,
        OneVertical,
        TwoVertical,
        SmallDiamond,
        Square,
        LargeDiamond,
    }
}
