/*
 * Supplies localized display text for component-model metadata by reading strings from the
 * LiveCamera resources. The two attribute classes look up a resource key and pass the text to the
 * standard description and display-name attributes. The three converters each hand a fixed pair of
 * resource strings to CustomBooleanConverter.
 */
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
  #region LocalizedDescriptionAttribute
  internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
  {
    /// <summary>
    /// The key is resolved through ResourceManager.GetString using the current UI culture; an
    /// unknown key yields null.
    /// </summary>
    public LocalizedDescriptionAttribute(string key)
      : base(Properties.LiveCamera.ResourceManager.GetString(key))
    { }
  }
  #endregion

  #region LocalizedDisplayName
  internal class LocalizedDisplayName : System.ComponentModel.DisplayNameAttribute
  {
    /// <summary>
    /// Same lookup as the description attribute, so the key must exist in the LiveCamera resources.
    /// </summary>
    public LocalizedDisplayName(string key)
      : base(Properties.LiveCamera.ResourceManager.GetString(key))
    { }
  }
  #endregion

  #region LocalizedBooleans
  internal class ActiveInactiveBooleanConverter: CustomBooleanConverter
  {
    public ActiveInactiveBooleanConverter()
      : base(Properties.LiveCamera.activeStr, Properties.LiveCamera.inactiveStr)
    {
    }
  }

  internal class RisingFallingBooleanConverter: CustomBooleanConverter
  {
    public RisingFallingBooleanConverter()
      : base(Properties.LiveCamera.slaveCameraRisingEdgeStr, Properties.LiveCamera.slaveCameraFallingEdgeStr)
    {
    }
  }

  internal class InvertedNotInvertedBooleanConverter: CustomBooleanConverter
  {
    public InvertedNotInvertedBooleanConverter()
      : base(Properties.LiveCamera.invertedStr, Properties.LiveCamera.notInvertedStr)
    {
    }
  }

  #endregion
}
