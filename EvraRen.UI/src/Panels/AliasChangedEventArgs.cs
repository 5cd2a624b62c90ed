using System;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Carries the alias a user typed for a result item.
    /// </summary>
    public class AliasChangedEventArgs : EventArgs
    {
        public AliasChangedEventArgs(string alias)
        {
            Alias = alias;
        }

        public string Alias { get; private set; }
    }
}
