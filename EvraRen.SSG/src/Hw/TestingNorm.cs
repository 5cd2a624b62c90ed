using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.SSG.Hw
{
  /// <summary>
  /// Represents a testing norm that defines the maximum allowable error of the position of a testing instrument.
  /// The maximum allowable error is a combination of an absolute limit and a relative limit.
  /// </summary>
  /// <remarks>
  /// The relative limit is specified as percent of the actual extension value (sum of PosX-coordinates of the
  /// extensometer's two contact points with the specimen at a certain extension).
  /// </remarks>
  [ImmutableObject(true)]
  public abstract class TestingNorm : IEquatable<TestingNorm>
  {
    #region Norms constant

    // IMPORTANT:
    // Note that there are app settings (see: app.config) that reference testing norms based on their types (the Type
    // property) and names (the Name property). Currently, they are only used for initial (on first run) app settings
    // initialization. However, if the assumption of its availability will be changed one day, renaming things will
    // corrupt the app behavior on some user machines!!

    private static readonly EntityEqualityComparer<TestingNorm> DefaultEqualityComparer =
        new EntityEqualityComparer<TestingNorm>(norm => norm.Name);

    /// <summary>
    /// Lists all predefined standard testing norms.
    /// get: The standard testing norms. (test: NeverNull)
    /// </summary>
    public static readonly IReadOnlyList<TestingNorm> Norms = new TestingNorm[]
    {
      // European testing norms (Type, MaxAbs, MaxRel)
      new EuropeanTestingNorm("0.2", 0.2, 0.1),
      new EuropeanTestingNorm("0.5", 0.5, 0.25),
      new EuropeanTestingNorm("1",   1.0, 0.5),
      new EuropeanTestingNorm("2",   2.0, 1.0),

      // American testing norms (Resolution, MaxAbs, MaxRel)
      // Refered to ASTM standard D 638 from December 1, 1993
      new AmericanTestingNorm("A",   0.01,  0.05),
      new AmericanTestingNorm("B-1", 0.05,  0.25),
      new AmericanTestingNorm("B-2", 0.10,  0.25),
      new AmericanTestingNorm("C",   0.50,  0.50),
      new AmericanTestingNorm("D",   5.00,  0.50),
      new AmericanTestingNorm("E",  50.00,  0.50),
    };

    #endregion

    #region Construction

    /// <summary>
    /// Static field initializers run before this body, so Norms is already filled here.
    /// </summary>
    static TestingNorm()
    {
      if (Norms == null) throw new NullReferenceException("Norms must be initialized at this point.");
      // Equality and hashing use only Name, so two norms sharing a name would be
      // indistinguishable, and GetByName would only ever return the first.
      if (Norms.Distinct(DefaultEqualityComparer).Count() != Norms.Count)
      {
        throw new ArgumentException("Norms items must have unique names.");
      }
    }

    protected TestingNorm(string name, double limitResolutionPercent)
    {
      if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("Value cannot be null or whitespace.", "name");
      // Must be positive because it is the divisor in ConvertResolutionToExtensionLinear.
      if (limitResolutionPercent <= 0) throw new ArgumentOutOfRangeException("limitResolutionPercent", "Must be positive.");

      Name = name;
      RelLimitResolutionPercent = limitResolutionPercent;
    }

    #endregion

    #region Properties

    /// <summary>
    /// get: The type of the testing norm.
    /// </summary>
    /// <remarks>
    /// IMPORTANT: See the remarks for the Norms field!
    /// </remarks>
    protected abstract NormType Type { get; }

    /// <summary>
    /// get: The name (or the familiar resolution) of the testing norm, e.g.: "0.05" (test: not NullOrWhiteSpace)
    /// </summary>
    /// <remarks>
    /// IMPORTANT: See the remarks for the Norms field!
    /// </remarks>
    private string Name { get; set; }

    /// <summary>
    /// get: Limit of resolution for extension values L1Mm-L0Mm [Percentual]
    /// <para>(test: Positive)</para>
    /// </summary>
    private double RelLimitResolutionPercent { get; set; }

    #endregion

    #region Interface

    /// <summary>
    /// Gets the absolute limit of resolution as defined by the testing norm.
    /// </summary>
    /// <param name="initialLengthL0Mm">The initial length L0 [mm] of the specimen under test.</param>
    /// <returns>Absolute limit of resolution [*10^-3 mm].</returns>
    protected abstract double GetAbsLimitResolutionMicroMeters(double initialLengthL0Mm);

    /// <summary>
    /// Gets the testing norm with the specified name.
    /// </summary>
    /// <param name="name">The testing norm name (or the familiar resolution).</param>
    /// <returns>Tesing norm (when not null, test: Equals(value.Name, name))</returns>
    /// <exception cref="ArgumentException">name must not be null, empty or whitespace only.</exception>
    public static TestingNorm GetByName(string name)
    {
      if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("Value cannot be null or whitespace.", "name");

      // Returns null when no predefined norm has this name.
      return Norms.FirstOrDefault(norm => DefaultEqualityComparer.HasSpecifiedId(norm, name));
    }

    /// <summary>
    /// Gets the extension at which the resolution limit is reached.
    /// </summary>
    /// <param name="initialLengthL0Mm">The initial length L0 [mm] of the specimen under test.</param>
    /// <returns>Linear break point of extension range [milliMeters].</returns>
    public double GetExtensionLinearBreakagePointMm(double initialLengthL0Mm)
    {
      double dAbsLimitRes = GetAbsLimitResolutionMicroMeters(initialLengthL0Mm);
      // This is the extension where the relative limit equals the absolute one. For example, an
      // absolute limit of 5 µm at 0.5 % gives 5 / 1000 / 0.005 = 1 mm; below that the absolute
      // limit governs.
      return ConvertResolutionToExtensionLinear(dAbsLimitRes);
    }

    /// <summary>
    /// Gets limit of resolution as defined by the testing norm.
    /// </summary>
    /// <param name="initialLengthL0Mm">The initial length L0 [mm] of the specimen under test.</param>
    /// <param name="extensionMm">Extension between contact points with specimen [mm].</param>
    /// <returns>Limit of resolution [*10^-3 mm].</returns>
    /// <exception cref="ArgumentException">extensionMm must be greater or equal to 0.</exception>
    public double GetLimitResolutionMicroMeters(double initialLengthL0Mm, double extensionMm)
    {
      if (extensionMm < 0) throw new ArgumentOutOfRangeException("extensionMm", "Must be greater or equal to 0.");

      // Converts mm to µm and applies the percentage: 2 mm at 0.5 % gives 2000 * 0.005 = 10 µm.
      double dExtRes = extensionMm * 1e3 * RelLimitResolutionPercent / 100.0;
      // The allowed limit is the larger of the two, so the absolute limit acts as a floor at small
      // extensions.
      return Math.Max(GetAbsLimitResolutionMicroMeters(initialLengthL0Mm), dExtRes);
    }

    /// <summary>
    /// Gets the most conservative limit of resolution as defined by the testing norm for all the specimen in the
    /// specified scene, but up to a limited abount of extension.
    /// </summary>
    /// <param name="scene">Scene with features (fixtured specimen).</param>
    /// <param name="fovRangeMm">Range of allowed or desired extensions (test: NeverNull and valid).</param>
    /// <returns>Limit of resolution [*10^-3 mm].</returns>
    /// <exception cref="ArgumentNullException">scene must be non-null</exception>
    /// <exception cref="ArgumentNullException">fovRange must be non-null</exception>
    /// <exception cref="ArgumentException">fovRange must be valid</exception>
    public double? GetLimitResolutionMicroMeters(SpecimenScene scene, RangeD fovRangeMm)
    {
      if (scene == null) throw new ArgumentNullException("scene");
      if (fovRangeMm == null) throw new ArgumentNullException("fovRangeMm");
      if (!fovRangeMm.IsValid) throw new ArgumentException("Must be valid.", "fovRangeMm");
      // The scene's field of view is taken as the range from zero to TotalFieldOfViewMm.
      if (fovRangeMm.GetIntersection(new RangeD(0, scene.TotalFieldOfViewMm)) == null)
      {
        throw new ArgumentException("fovRangeMm and scene.TotalFieldOfViewMm must have some overlap.");
      }

      // Stays null when no specimen has an extension range within fovRangeMm.
      double? dResLimitInMicroMeter = null;

      foreach (PositionedTestSpecimen pos_spec in scene.Specimens)
      {
        RangeD ext_rng = pos_spec.GetExtensionRangeMm(fovRangeMm);
        if (ext_rng != null)
        {
          // The limit never decreases as extension grows, so the smaller of the two bounds is the
          // strictest value inside the specimen's extension range.
          double dBoundLimitRes = Math.Min(GetLimitResolutionMicroMeters(pos_spec.L0Mm, ext_rng.Min),
                                           GetLimitResolutionMicroMeters(pos_spec.L0Mm, ext_rng.Max));
          // Keeps the most conservative (smallest) limit across all specimens.
          dResLimitInMicroMeter = NullableMath.MinOrValue(dResLimitInMicroMeter, dBoundLimitRes);
        }
      }

      return dResLimitInMicroMeter;
    }

    /// <summary>
    /// Gets the extension that corresponds to the specified actual resultion.
    /// </summary>
    /// <param name="initialLengthL0Mm">The initial length L0 [mm] of the specimen under test.</param>
    /// <param name="actualResolutionMicroMeters">Actual resolution [*10^-3 mm] in the extension signal.</param>
    /// <returns>Extension of mea-sure-points in mm (null: no corresponding extension exists).</returns>
    /// <exception cref="ArgumentOutOfRangeException">resolution param must be > 0</exception>
    public double? GetExtensionMmForResolutionMicroMeters(
        double initialLengthL0Mm, double actualResolutionMicroMeters)
    {
      // Only positive resolutions are accepted; zero or negative values throw instead of returning
      // null.
      if (actualResolutionMicroMeters <= 0)
      {
        throw new ArgumentOutOfRangeException("actualResolutionMicroMeters");
      }

      // Clause 4.2.3.2 in accordance with European standard EN 10002-1 says that the resolution must comply to the
      // most conservative resolution limitation for the corresponding specimen:
      //
      //   - If the resolution is at or finer than the  'absolute-limit' (the Type-E extensometer),
      //     then extensions can be measured from zero ('absolute' resolution limitation is valid everywhere).
      //
      //   - If the resolution is coarser than the 'absolute-limit', then it should be equal or finer than
      //     the resolution defined by the selected standard (the 'relative' resolution limitation is only
      //     valid from the particular extension going on).

      double absRes = GetAbsLimitResolutionMicroMeters(initialLengthL0Mm);
      // A resolution at or finer than the absolute limit complies from zero extension, so there is
      // no threshold and null is returned. Equality counts as compliant.
      if (actualResolutionMicroMeters <= absRes) { return null; }

      // Otherwise the resolution complies only from the extension where the relative limit has
      // grown to match it.
      return ConvertResolutionToExtensionLinear(actualResolutionMicroMeters);
    }

    private double ConvertResolutionToExtensionLinear(double resolutionMicroMeters)
    {
      // Inverse of the relative limit in GetLimitResolutionMicroMeters: 10 µm at 0.5 % gives 10 /
      // 1000 / 0.005 = 2 mm. The divisor cannot be zero because the constructor rejects
      // non-positive percentages.
      return resolutionMicroMeters / 1e3 / (RelLimitResolutionPercent / 100.0);
    }

    /// <summary>
    /// Gets the maximum position for all specimen in the specified scene, for which a certain actual resolution
    /// still is compliant with the selected standard.
    /// </summary>
    /// <param name="scene">Scene with features (fixtured specimen).</param>
    /// <param name="actualResolutionMicroMeters">Actual resolution [*10^-3 mm] in the extension signal.</param>
    /// <returns>Position relative to scene.Mean0Index position [mm] (null: no corresponding position exists).</returns>
    /// <exception cref="ArgumentNullException">scene must be non-null</exception>
    /// <exception cref="ArgumentOutOfRangeException">resolution param must be > 0</exception>
    public double? GetScenePositionMmForResolutionMicroMeters(SpecimenScene scene, double actualResolutionMicroMeters)
    {
      if (scene == null) throw new ArgumentNullException("scene");
      if (actualResolutionMicroMeters <= 0) throw new ArgumentOutOfRangeException("actualResolutionMicroMeters");

      double? dResAllowanceInMm = null;

      foreach (PositionedTestSpecimen pos_spec in scene.Specimens)
      {
        double? dResAllowanceInSpecLocMm = GetExtensionMmForResolutionMicroMeters(
            pos_spec.L0Mm, actualResolutionMicroMeters);
        // Specimens that comply from zero extension impose no position bound and are skipped. The
        // result stays null if every specimen does.
        if (dResAllowanceInSpecLocMm != null)
        {
          double dResAllowInSceneLocMm = pos_spec.GetPositionForExtensionMm(dResAllowanceInSpecLocMm.Value);
          // Keeps the largest scene position found across the specimens.
          dResAllowanceInMm = NullableMath.MaxOrValue(dResAllowanceInMm, dResAllowInSceneLocMm);
        }
      }

      return dResAllowanceInMm;
    }

    #endregion

    #region System.IEquatable<TestingNorm> Members

    /// <summary>
    /// Determines whether the specified testing norm equals this instance.
    /// </summary>
    /// <param name="other">The testing norm.</param>
    /// <returns>true if this instance is equal with <paramref name="other"/>; otherwise false.</returns>
    public bool Equals(TestingNorm other)
    {
      // Type is not compared. This is sufficient only because the static constructor enforces
      // unique names.
      return DefaultEqualityComparer.Equals(this, other);
    }

    #endregion

    #region System.Object Members

    public override bool Equals(object obj)
    {
      return Equals(obj as TestingNorm);
    }

    /// <summary>
    /// Must stay consistent with Equals, which also uses Name, so norms behave correctly as hash
    /// keys.
    /// </summary>
    public override int GetHashCode()
    {
      // TestingNorms are unique by Name
      return DefaultEqualityComparer.GetHashCode(this);
    }

    public override string ToString()
    {
      return string.Format("{0} - {1}", Type.GetDescription(), Name);
    }

    public string ToStringExtended()
    {
      return ToString();
    }

    #endregion
  }
}
