/*
 * Edits an enum property in a property grid through a drop-down FlagCheckedListBox. The list box
 * is created once per editor and reused for every edit, and Dispose releases it.
 */
namespace EvraRen.UI.Controls
{
    using System;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public class FlagEnumUIEditor : UITypeEditor, IDisposable
    {
        // UITypeEditor contains no dispose method so dispose the control manually

        private readonly FlagCheckedListBox _flagEnumCB;

        public FlagEnumUIEditor()
        {
            _flagEnumCB = new FlagCheckedListBox { BorderStyle = BorderStyle.None };
        }

        #region IDisposable Members

        public void Dispose()
        {
            _flagEnumCB.Dispose();
        }

        #endregion

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider
             provider, object value)
        {
            if (context != null && context.Instance != null && provider != null)
            {
                var editService = (IWindowsFormsEditorService)provider.GetService
                   (typeof(IWindowsFormsEditorService));
                if (editService != null)
                {
                    // The incoming value is converted to the property's own enum type so the list
                    // box receives a typed Enum. DropDownControl returns once the drop-down
                    // closes, and the edited value is then read back from the list box.
                    var realEnum = (Enum)Convert.ChangeType(value, context.PropertyDescriptor.PropertyType);
                    _flagEnumCB.EnumValue = realEnum;
                    editService.DropDownControl(_flagEnumCB);

                    return _flagEnumCB.EnumValue;
                }
            }
            // Without a context, an instance, a provider or an edit service, the editor returns
            // null.
            return null;
        }

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
