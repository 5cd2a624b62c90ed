namespace EvraRen.UI.Base {
    /// <summary>
    /// Generic user interface program that can process given input data paths.
    /// </summary>
    public interface IMercuryProgram {
        /// <summary>
        /// inputDirOrFile may be either a directory or a single file path.
        /// </summary>
        void Run(string inputDirOrFile);
    }
}
