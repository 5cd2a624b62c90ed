using System;
using System.Linq;

namespace EvraRen.LicenseManager.Utils
{
    /// <summary>
    /// Read from AppLicenseType members by AllowLicModuleCombination.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class AllowModuleCombinationAttribute : Attribute
    {
        /// <summary>
        /// The default setting if no setting is specified for certain AppLicensingType enum member value,
        /// e.g. new values are added but the attribute is not specified for them.
        /// </summary>
        internal static readonly AllowModuleCombinationAttribute Default = new AllowModuleCombinationAttribute(true);

        /// <summary>
        /// Initializes a new instance of `AllowModuleCombinationAttribute` class.
        /// </summary>
        /// <param name="allowModuleCombination">Whether the attributed AppLicenseType enum value
        /// allows combining with XModuleLicenseType enum values (for now RT modules, or in the future
        /// perhaps other licensed functionality modules).</param>
        public AllowModuleCombinationAttribute(bool allowModuleCombination)
        {
            // Unmarked AppLicenseType members fall back to Default, which allows combination.
            AllowModuleCombination = allowModuleCombination;
        }

        /// <summary>
        /// Whether the attributed AppLicenseType enum value allows combining with XModuleLicenseType enum values
        /// (for now RT modules, or in the future perhaps other licensed functionality modules).
        /// </summary>
        public bool AllowModuleCombination { get; private set; }
    }
}
