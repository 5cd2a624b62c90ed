using System.Collections.Generic;

namespace EvraRen.Domain.Testers
{
  /// <summary>
  /// Output Devices that need to be configured before they start sending output an need to be finalized before beeing terminated need to implement this interface.
  /// </summary>
  public interface IPreparableAndFinalizableOutput
  {
    /// <summary>
    /// Called before output thread is created. Allows the output implementation to prepare for the upcoming output, e.g. by allocating a cyclic buffer.
    /// </summary>
    /// <param name="bufferSize">recommended size of the cyclic buffer. This depends on the update interval of the System itself</param>
    /// <param name="SelectedChannelIndices">For a multichannel Output device this allows output of just some of the channels.</param>
    void PrepareOutput(uint bufferSize, IReadOnlyList<int> SelectedChannelIndices);

    /// <summary>
    /// Called after output thread has been stopped. Allows to cleanup memory or to reset the output device
    /// </summary>
    void FinalizeOutput();
  }
}
