using System.Windows.Forms;

namespace EvraRen.UI.Charts.Dialogs
{
	/// <summary>
	/// Dialog for editing the parameters of an exported graph image
	/// </summary>
	partial class ExportGraphImageDialog : Form
	{
		/// <summary>
		/// creates a new export dialog
		/// </summary>
		public ExportGraphImageDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// getter/setter of the image parameters shown in the property grid
		/// </summary>
		public ExportGraphImageParameters ImageParameters
		{
			// Returns null when nothing is set, and throws InvalidCastException if the grid holds
			// another type.
			get { return (ExportGraphImageParameters)_propertyGrid.SelectedObject; }
			set { _propertyGrid.SelectedObject = value; }
		}
	}
}
