/*
 * Describes one message box: its text, title, icon, optional check box and an ordered list of
 * buttons, each carrying a value of enum type T. It also defines the result type that returns the
 * chosen value together with the check box state. Both generic classes check at runtime that T is
 * an enum, because the struct and IConvertible constraints alone also admit types such as int.
 * AddButton allows at most one accept and one cancel button, and GetAcceptButton and
 * GetCancelButton find them by type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace EvraRen.UI.Controls
{
    public class CustomDialogResult<T> where T : struct, IConvertible
    {
        public CustomDialogResult(T result, bool isChecked)
        {
            // A non-enum T throws here even though it satisfies the generic constraints.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("The type T must be enumerable.");
            }
            Result = result;
            IsChecked = isChecked;
        }

        public T Result { get; private set; }

        public bool IsChecked { get; private set; }
    }

    public class MessageBoxInfo<T> where T : struct, IConvertible
    {
        private readonly List<ButtonItem> _buttons = new List<ButtonItem>();

        public MessageBoxInfo(string message, string title = "", CustomIcon icon = CustomIcon.None, string checkBoxText = "", bool checkBoxChecked = false)
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("The type T must be enumerable.");
            }
            Message = message;
            Title = title;
            Icon = icon;
            CheckBoxText = checkBoxText;
            CheckBoxChecked = checkBoxChecked;
        }

        public string Message { get; private set; }

        public string Title { get; private set; }

        public CustomIcon Icon { get; private set; }

        public string CheckBoxText { get; private set; }

        public bool CheckBoxChecked { get; private set; }

        /// <summary>
        /// Derived rather than stored: the dialog shows the check box only when a non-whitespace
        /// label was given.
        /// </summary>
        internal bool CheckBoxVisible { get {return !string.IsNullOrWhiteSpace(CheckBoxText); } }

        /// <summary>
        /// A read-only view over the live list, so buttons added later still show through it.
        /// </summary>
        internal ReadOnlyCollection<ButtonItem> Buttons { get { return _buttons.AsReadOnly(); } }

        /// <summary>
        /// Buttons keep the order in which they are added, which becomes their left-to-right order
        /// in the dialog. A second accept or a second cancel button throws; buttons of other types
        /// are not limited.
        /// </summary>
        public void AddButton(string label, T result, ActionButtonType type = ActionButtonType.None)
        {
            if (type == ActionButtonType.AcceptOnEnterDefault)
            {
                if (GetAcceptButton() != null)
                {
                    throw new ArgumentException("Accept button already exist.");
                }
            }
            else if (type == ActionButtonType.CancelOnEsc)
            {
                if (GetCancelButton() != null)
                {
                    throw new ArgumentException("Cancel button already exists.");
                }
            }

            _buttons.Add(new ButtonItem(label, result, type));
        }

        internal ButtonItem GetAcceptButton()
        {
            // Null when no accept button exists; FirstOrDefault returns the only match, since
            // AddButton allows at most one.
            return _buttons.FirstOrDefault(button => button.IsAccept);
        }
        
        internal ButtonItem GetCancelButton()
        {
            return _buttons.FirstOrDefault(button => button.IsCancel);
        }

        /// <summary>
        /// Label, result and type are fixed at construction; IsAccept and IsCancel are derived from
        /// Type.
        /// </summary>
        public class ButtonItem
        {
            public ButtonItem(string label, T result, ActionButtonType buttonType)
            {
                Label = label;
                Result = result;
                Type = buttonType;
            }

            public string Label { get; private set; }

            public T Result { get; private set; }

            public ActionButtonType Type { get; private set; }

            public bool IsAccept { get { return Type == ActionButtonType.AcceptOnEnterDefault; } }

            public bool IsCancel { get { return Type == ActionButtonType.CancelOnEsc; } }
        }
    }
}
