using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// One analog input with its input range. The defaults are channel -1, which the other channels
    /// keep as unassigned, and a range of 0 to 5.
    /// </summary>
    public class AnalogInputChannel : MemberwiseEqualityAndClonableObject
    {
        public AnalogInputChannel()
        {
            // -1 marks a channel with no number assigned. Valid channel numbers start at 0, as the
            // load channel default shows.
            ChannelNumber = -1;
            // No check keeps MinInputValue below MaxInputValue. Both can be set freely.
            MinInputValue = 0;
            MaxInputValue = 5;
        }

        /// <summary>
        /// Gets or sets the analog input channel number
        /// </summary>
        [LocalizedDisplayName("analogInputChannelNumber")]
        [LocalizedDescription("analogInputChannelNumberDesc")]
        public int ChannelNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the minimum analog input range
        /// </summary>
        [LocalizedDisplayName("minInputValue")]
        [LocalizedDescription("minInputValueDesc")]
        public double MinInputValue { get; set; }
        
        /// <summary>
        /// Gets or sets the maximum analog input range
        /// </summary>
        [LocalizedDisplayName("maxInputValue")]
        [LocalizedDescription("maxInputValueDesc")]
        public double MaxInputValue { get; set; }
    }
}
