namespace EvraRen.LicenseManager.Utils
{
    public static class AppLicenseTypeExtensions
    {
        public static bool AllowLicModuleCombination(this AppLicenseType licenseType)
        {
            // Precondition: the value is a single named member. An unnamed combination such as
            // Viewer | Fensafen formats as "Viewer, Fensafen", GetMember finds nothing, and indexing
            // throws.
            var memberInfo = licenseType.GetType().GetMember(licenseType.ToString());
            var attributes = memberInfo[0].GetCustomAttributes(typeof(AllowModuleCombinationAttribute), false);

            var amca = attributes.Length > 0 ? attributes[0] as AllowModuleCombinationAttribute : null;
            if (amca != null)
            {
                return amca.AllowModuleCombination;
            }

            // Fallback to the value specified by the attribute constant.
            return AllowModuleCombinationAttribute.Default.AllowModuleCombination;
        }
    }
}
