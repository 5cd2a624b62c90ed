using System.ComponentModel;
using JetBrains.Annotations;

namespace EvraRen.SSG.Hw
{
    /// <summary>
    /// List of supported measurement displacement comparison types
    /// </summary>
    public enum NormType
    {
        /// <summary>
        /// ISO 9513 standard - E = (L1 - L0) / L0 
        /// </summary>
        // ReSharper disable once InconsistentNaming
        [Description("ISO 9513")]
        Iso9513 = 0,
        /// <summary>
        /// Modified ISO 9513 standard - E = (L2 - L1) / L1
        /// </summary>
        [Description("ASTM E83")]
        AstmE83 = 1
    }
}
