using System;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Carries the token of a calculator button: its kind and the text it inserts.
    /// </summary>
    public class CalculatorClickEventArgs : EventArgs
    {
        public CalculatorClickEventArgs(CalculatorTokenType tokenType, string tokenString)
        {
            TokenType = tokenType;
            TokenString = tokenString;
        }

        public CalculatorTokenType TokenType { get; private set; }

        public string TokenString { get; private set; }
    }
}
