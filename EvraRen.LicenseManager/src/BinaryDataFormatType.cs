namespace EvraRen.LicenseManager
{
    /// <summary>
    /// Stored as one byte with implicit values Invalid 0, SentinelHaspV1 1, SentinelHaspTimePreInit
    /// 2, SentinelHaspTimePostInit 3. Inserting a member shifts the rest.
    /// </summary>
    public enum BinaryDataFormatType : byte
    {
        /// <summary>
        /// Zero, the default of byte, so zeroed data reads as Invalid.
        /// </summary>
        Invalid,

        /// <summary>
        /// Standard binary data license format.
        /// Used for example for computer bound licenses.
        /// </summary>
        SentinelHaspV1,

        /// <summary>
        /// This binary data format corresponds to the stage when the sent days to expire
        /// has to have been converted to expiration date, for Sentinel HASP tamperproof
        /// bound licenses, before all conditions of validity are fulfilled.
        /// 
        /// This type of binary data has to be re-formatted as a SentinelHaspV1 type.
        /// </summary>
        SentinelHaspTimePreInit,

        /// <summary>
        /// Is the same as SentinelHaspV1, with exception to length of the days to expire (up to 65,535).
        /// </summary>
        SentinelHaspTimePostInit
    }
}
