/*
 * Pairs an integer value with the caption shown for it in a list, and tests whether the value is a
 * single bit (zero also passes) that is set within another item's combined value.
 */
namespace EvraRen.UI.Controls
{
    public class FlagCheckedListBoxItem
    {
        private readonly string _caption;
        public readonly int Value;

        public FlagCheckedListBoxItem(int v, string c)
        {
            Value = v;
            _caption = c;
        }

        public bool IsFlag
        {
            get { return (Value & (Value - 1)) == 0; }
        }

        public override string ToString()
        {
            return _caption;
        }

        public bool IsMemberFlag(FlagCheckedListBoxItem composite)
        {
            return (IsFlag) && ((Value & composite.Value) == Value);
        }
    }
}
