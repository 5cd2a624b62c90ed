using EvraRen.Utilities;


namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// Class for remote presenter parameters
    /// </summary>
    public class RemotePresenterParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Constructor with default values
        /// </summary>
        public RemotePresenterParameters()
        {
            // These defaults apply whenever nothing is set; a single press of either key starts
            // recording.
            ActivationKeyCode1 = PresenterKeyCode.PageDown;
            ActivationKeyCode2 = PresenterKeyCode.F5;
        }

        /// <summary>
        /// Gets or sets ActivationKeyCode1, used for activation of recording. ActivationKeyCode1 uses PageDown as default
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "activationKeyCode1")]
        [LocalizedDescription(ResourceType.Settings, "activationKeyCodeDesc")]
        public PresenterKeyCode ActivationKeyCode1
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets ActivationKeyCode2, used for activation of recording. ActivationKeyCode2 uses F5 as default
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "activationKeyCode2")]
        [LocalizedDescription(ResourceType.Settings, "activationKeyCodeDesc")]
        public PresenterKeyCode ActivationKeyCode2
        {
            get; set;
        }


        #region Static methods

        /// <summary>
        /// Checks PresenterKeyCode is similar to activation key
        /// </summary>
        private static bool IsActivationKeyPressed(PresenterKeyCode actCode, PresenterKeyCode pressedcode)
        {
            return pressedcode == actCode;
        }

        /// <summary>
        /// Checks pressed PresenterKeyCode is similar to activation keys
        /// </summary>
        public bool IsActivationKeyPressed(PresenterKeyCode code)
        {
            // Either key alone activates recording, and when both keys are set to the same code it
            // behaves as one key.
            return IsActivationKeyPressed(ActivationKeyCode1, code) || IsActivationKeyPressed(ActivationKeyCode2, code);
        }
        
        #endregion
    }
}
