/*
 * Names the soft loop settings. The values skip 1 and 2, and MIN_AND_MAX_VALUE is 5 rather than
 * MIN_VALUE | MAX_VALUE (3 | 4 = 7), so the members cannot be combined as flags.
 */
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
  //---------------define SoftLoopModes---------------

  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum SoftLoopMode
  {
    [LocalizedDescription("SoftLoopModeOff")]
    OFF,
    [LocalizedDescription("SoftLoopModeMinValue")]
    MIN_VALUE = 3,
    [LocalizedDescription("SoftLoopModeMaxValue")]
    MAX_VALUE = 4,
    [LocalizedDescription("SoftLoopModeMinAndMaxValue")]
    MIN_AND_MAX_VALUE = 5
  };//end enum SoftLoopModes

} // end namespace 
