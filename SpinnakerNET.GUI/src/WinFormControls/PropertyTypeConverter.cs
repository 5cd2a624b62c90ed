/*
 * Supplies the type converters and the drop-down editor that a property grid uses for a property
 * bag of camera nodes. PropertyBagTypeConverter lets the grid expand a bag into its own property
 * list, ComboBoxConverter lists an enumeration node's symbolic names, and ValueEditor opens either
 * a command form or a slider form, depending on the node kind. ComboBoxConverter and ValueEditor
 * both take the PropertyBag from context.Instance, tell its parent grid that the user is editing,
 * and fetch the live node from the spec's NodeMap by InternalName.
 */
using System;
using System.ComponentModel;
using SpinnakerNET.GenApi;
using SpinnakerNET;
using System.Globalization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

namespace SpinnakerNET.GUI.WinFormControls
{
	internal class PropertyBagTypeConverter : TypeConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Anything other than a PropertyBag yields null, so the grid shows no child properties
			// for it.
			PropertyBag obj = value as PropertyBag;
			if (obj != null)
				return obj.GetProperties(attributes);
			else
				return null;
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destType)
		{
			if (destType == typeof(string)) {
				// Empty text keeps the collapsed bag row blank.
				return "";
			}
			return base.ConvertTo(context, culture, value, destType);
		}
	}




	// Combobox lookup implementation
	internal class ComboBoxConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
         return true;
		}
        /// <summary>
        /// Exclusive means the user can only pick from the list, not type a value.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
         PropertyBag pb = (PropertyBag)context.Instance;
           // Notifies the grid before the list is built; this is skipped when the bag has no
           // parent grid.
           if(pb.ParentGrid != null)
           {
             pb.ParentGrid.UserIsEditing();
           }
           PropertyBag.PropertySpecDescriptor p = (PropertyBag.PropertySpecDescriptor)context.PropertyDescriptor;
           PropertySpec pinfo = p.GetItem();
            // Only enumeration nodes get real choices, and the spec must carry a NodeMap that
            // holds a node named InternalName.
            if(p.GetItem().InterfaceType == PropertySpec.NodeType.IEnum)
            {
               IEnum CEnum = p.GetItem().NodeMap.GetNode<IEnum>(p.GetItem().InternalName);
               return new StandardValuesCollection(CEnum.Symbolics);
            }
            else
            {
               // Any other node kind gets a single empty entry.
               String[] ret = {""};
               return new StandardValuesCollection(ret);  
            }
		}
	}
    
	internal class EnumEntryCollectionConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destType)
		{
			if (destType == typeof(string)) {
				// Fixed label shown on the collapsed row in place of the object's contents.
				return "EnumEntry data";
			}

			return base.ConvertTo(context, culture, value, destType);
		}

	}

	internal class ValueEditor : UITypeEditor
	{


		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			//show a dropdown
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Returns the edited value, or the incoming one when there is no editor service, the node
		/// kind is not handled, the integer text does not parse, or the user cancels.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{

			//service object created by the framework
			IWindowsFormsEditorService wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (wfes != null)
			{
                //Basically, this function determines which control will be loaded into the dropdown field and where the reference for this property can be found

               PropertyBag pb = (PropertyBag)context.Instance;
               pb.ParentGrid.UserIsEditing();
               int gridwidth = ((PropertyBag)context.Instance).ParentGrid.GetGridLabelWidth();
               // Width is the grid's label width less 50, so 200 gives 150; widths of 50 or less
               // are used as they are, so 40 stays 40.
               int controlWidth = 0;
               if (gridwidth-50 > 0)
               {
                   controlWidth = gridwidth - 50;    
               }
               else
               {
                   controlWidth = gridwidth;
               }

               

               PropertyBag.PropertySpecDescriptor p = (PropertyBag.PropertySpecDescriptor)context.PropertyDescriptor;

               if (p.GetItem().InterfaceType == PropertySpec.NodeType.ICommand)
               {
                  //Trigger Command Execute comes here...
                  frmCommand comm = new frmCommand();
                  comm.Size = new Size(controlWidth, comm.Size.Height);
                  comm._wfes = wfes;
                  wfes.DropDownControl(comm);
                  // For commands the result is 1 when the form was not cancelled and reports
                  // CanExecute; otherwise the old value comes back.
                  if(!comm.Cancelled && comm.CanExecute)
                  {    
                     return 1;
                  }
                  else return value;
               }
               else
               {
                  float barval = 0;
                  frmFloat fl = new frmFloat();
                  
                  if (p.GetItem().InterfaceType == PropertySpec.NodeType.IFloat)
                  {
                     IFloat floatnode = p.GetItem().NodeMap.GetNode<IFloat>(p.GetItem().InternalName);
                     // Node limits are truncated to int for the slider, so a range of 0.5 to 99.9
                     // becomes 0 to 99.
                     fl.trackBar1.Minimum = (int)(floatnode.Min);
                     fl.trackBar1.Maximum = (int)(floatnode.Max);
                     fl.Min = fl.trackBar1.Minimum;
                     fl.Max = fl.trackBar1.Maximum;
                     fl.Size = new Size(controlWidth, fl.Size.Height);
                     fl.INodeType = NodeType.IFloatNode;
                     fl.trackBar1.TickStyle = TickStyle.None;

                     // Unboxes value as float, so the incoming object must be a boxed float.
                     barval = (float)value;
                     fl.trackBar1.Value = (int)barval;

                     if (floatnode.Unit.Length > 0)
                     {
                        // A unit that contains "percent", in any letter case, is shown as "%"; any
                        // other non-empty unit is shown as given.
                        if (floatnode.Unit.ToString().ToLower().Contains("percent"))
                        {
                           fl.lbl_unit.Text = "%";
                        }
                        else
                        {
                           fl.lbl_unit.Text = floatnode.Unit;
                        }
                     }
                  }
                  else if (p.GetItem().InterfaceType == PropertySpec.NodeType.IInteger)
                  {
                     IInteger intnode = p.GetItem().NodeMap.GetNode<IInteger>(p.GetItem().InternalName);
                     // Clamps the 64-bit limits into int range before the cast, so a maximum of
                     // 2^40 becomes int.MaxValue.
                     fl.trackBar1.Minimum = (int)Math.Max(intnode.Min, int.MinValue);
                     fl.trackBar1.Maximum = (int)Math.Min(intnode.Max, int.MaxValue);
                     fl.Min = fl.trackBar1.Minimum;
                     fl.Max = fl.trackBar1.Maximum;
                     fl.INodeType = NodeType.IIntegerNode;

                     String valstring = value.ToString();
                     int k = 0;
                     // Parses through the text form. A value outside int range, such as 2^40,
                     // fails to parse and is returned unchanged without opening the drop-down.
                     if(Int32.TryParse(valstring,out k))
                     {
                        fl.trackBar1.Value = k;
                        barval = k;
                        fl.trackBar1.TickStyle = TickStyle.None;
                        // The node's increment, truncated to int, serves as both the arrow-key
                        // step and the page step.
                        fl.trackBar1.SmallChange = (int)intnode.Increment;
                        fl.trackBar1.LargeChange = (int)intnode.Increment;
                        fl.Increment = (int)intnode.Increment;

                     }
                     else
                     {
                        return value;
                     }
                      
                  }
                  else  return value;

                  // BarValue is set before the form is shown. Once it closes, unless cancelled,
                  // the text box is parsed as a float, and if that fails the form's BarValue is
                  // used.
                  fl.BarValue = barval;
                  fl._wfes = wfes;

                  wfes.DropDownControl(fl);
                  // DropDownControl returns only when the drop-down closes, so Cancelled and the
                  // text box are final by this point.
                  if (!fl.Cancelled)
                  {
                     float flval = 0;
                     if (Single.TryParse(fl.txt_value.Text, out flval))
                     {
                        // The result is a float even for integer nodes.
                        value = flval;
                     }
                     else
                     {
                        value = fl.BarValue; 
                     }                                         
                  }                     
                  return value;
               }                    
            }            
            // Without an editor service nothing is shown, and the value is kept.
            return value;
		}
	}

    
}
