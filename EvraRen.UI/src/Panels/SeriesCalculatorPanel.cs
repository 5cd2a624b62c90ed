/*
 * Turns clicks on the panel's calculator buttons into tokens that are raised to subscribers, and
 * does no evaluation itself. The constructor builds the controls and then attaches one MouseClick
 * handler per button. Each handler raises CalculatorClick with a token type and a fixed text:
 * Operation for the four arithmetic signs, Constant for "e", "pi" and "previous(0)", and Function
 * for the named functions and for the parentheses button. The undo button raises UndoClick
 * instead. Subscribers assemble and evaluate the expression from these tokens.
 */
using System;
using System.Windows.Forms;
using EvraRen.Utilities;

namespace EvraRen.UI.Panels
{
    public partial class SeriesCalculatorPanel : UserControl
    {
        /// <summary>
        /// Builds the panel; the buttons exist only after both calls below have run.
        /// </summary>
        public SeriesCalculatorPanel()
        {
            // Must come before RegisterEventHandlers, because the button fields stay null until
            // InitializeComponent creates them, and attaching a handler to a null field would
            // throw.
            InitializeComponent();
            // Wires each button once; calling this a second time would attach duplicate handlers,
            // so one click would raise its token twice.
            RegisterEventHandlers();
        }

        /// <summary>
        /// Every handler passes the panel itself, not the clicked button, as the sender. The token
        /// text alone tells subscribers which button was pressed.
        /// </summary>
        private void RegisterEventHandlers()
        {
            // Handlers listen to MouseClick rather than Click, so a token is raised for mouse
            // clicks but not when a focused button is pressed with Space or Enter. A new
            // CalculatorClickEventArgs is built on each click.
            _opAdd.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Operation,
                    " + "));

            // Operator texts carry a space on each side, so appending " - " to "3" gives "3 - ".
            _opSub.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Operation,
                    " - "));

            _opMul.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Operation,
                    " * "));

            _opDiv.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Operation,
                    " / "));

            // Constants are sent as bare names, with no spaces around them, unlike the operators.
            _e.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Constant,
                    "e"));

            _pi.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Constant,
                    "pi"));

            // Function tokens carry only the function name; the text has no parentheses or
            // arguments.
            _abs.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "abs"));

            _acos.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "acos"));

            _asin.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "asin"));

            _atan.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "atan"));

            // The text is "atan2", which begins with "atan"; a subscriber that matches tokens by
            // prefix would confuse the two.
            _atan2.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "atan2"));

            _ceiling.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "ceiling"));

            _cos.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "cos"));

            _cosh.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "cosh"));

            _exp.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "exp"));

            _floor.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "floor"));

            _log.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "log"));

            _log10.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "log10"));

            _max.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "max"));

            _min.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "min"));

            _pow.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "pow"));

            _round.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "round"));

            _sign.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "sign"));

            _sin.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "sin"));

            _sinh.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "sinh"));

            _sqrt.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "sqrt"));

            _tan.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "tan"));

            _tanh.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "tanh"));

            _truncate.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    "truncate"));

            // Although its text has the shape of a call with the argument 0, this token is raised
            // as a Constant, not a Function.
            _previous.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Constant,
                    "previous(0)"));

            // Raised as a Function whose name is String.Empty, so a subscriber receives a Function
            // token with no name for this button.
            _parentheses.MouseClick += (s, e) => CalculatorClick.SafeInvoke(
                this,
                new CalculatorClickEventArgs(
                    CalculatorTokenType.Function,
                    String.Empty));

            // UndoClick carries no token data; subscribers decide what to remove.
            _undo.MouseClick += (s, e) => UndoClick.SafeInvoke(this);
        }

        /// <summary>
        /// Raised once per mouse click on any token button, with the token's type and text in the
        /// event arguments.
        /// </summary>
        public event EventHandler<CalculatorClickEventArgs> CalculatorClick;
        /// <summary>
        /// Raised only by the undo button, separately from CalculatorClick.
        /// </summary>
        public event EventHandler UndoClick;
    }
}
