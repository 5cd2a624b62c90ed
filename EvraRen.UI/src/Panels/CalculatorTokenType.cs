namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Token types used to distinguish calculation operations
    /// </summary>
    public enum CalculatorTokenType
    {
        /// <summary>
        /// Mathematical operation (+,-,/,*,^,!)
        /// </summary>
        Operation,

        /// <summary>
        /// Mathematical function with multiple arguments (ln, sin, cos, tan, random)
        /// </summary>
        Function,

        /// <summary>
        /// Mathematical constant of type double
        /// </summary>
        Constant
    }
}
