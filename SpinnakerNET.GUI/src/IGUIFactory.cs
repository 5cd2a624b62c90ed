using SpinnakerNET.GUI.WPFControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace SpinnakerNET.GUI
{
    //
    // Summary:
    //     Described the factory class used to build the GUI library file for the C# .NET interface.
    public interface IGUIFactory
    {
        //
        // Summary:
        //     Connects GUI to the camera.
        // 
        // Parameters:
        //   camera:
        //     Camera you want to connect to.
        //   GUIXMLString:
        //     XML string used to build the UI. Empty by default.
        //
        // Returns:
        //     Boolean that says whether the library is connected or not.
        bool ConnectGUILibrary(IManagedCamera camera, string GUIXMLString = "");
        //
        // Summary:
        //     Disconnect the GUI from the camera object and from the GenTL camera interface.
        //     Any UI controls displayed on screen will disappear. However, GetProprertyGridWindo(Control)
        //     and CameraSelectionWindow functions (Control) will be available if called.
        void DisconnectGUILibrary();

        //
        // Summary:
        //     Get whether the GUI library is connected to a camera or not.
        //
        bool IsConnected();

        //
        // Summary:
        //     Creates the property grid object if necessary and returns the dialog window.
        //
        // Returns:
        //     Property grid window pointer.
        PropertyGridWindow GetPropertyGridWindow();

        //
        // Summary:
        //     Return the camera selection dialog window object.
        //
        // Returns:
        //     Camera selection dialog pointer.
        CameraSelectionWindow GetCameraSelectionWindow();

        //
        // Summary:
        //     Return the image drawing dialog window object.
        //
        // Returns:
        //     Drawing dialog parent window object pointer.
        ImageDrawingWindow GetImageDrawingWindow();

        /**
         *  Control interfaces section
         */

        //
        // Summary:
        //     Return the camera selection dialog as a control for further customization.
        //
        // Returns:
        //     User control camera selection pointer.
        UserControl GetCameraSelectionControl();


        //
        // Summary:
        //     Return the property grid as a control for further customization.
        //
        // Returns:
        //     User control property grid pointer.
        UserControl GetPropertyGridControl();

        //
        // Summary:
        //     Return the drawing control as a user control object.
        //
        // Returns:
        //     User control drawing control pointer.
        UserControl GetImageDrawingControl();

        /**
         *  Helper functions section
         */

        //
        // Summary:
        //     Return the number of dialogs.
        //
        // Returns:
        //     Number of dialogs.
        int GetNumOfDialogs();

        //
        // Summary:
        //     Return the list of existing dialog names.
        //
        // Returns:
        //     List object with the existing dialog IDs (names).
        List<string> GetDialogNameList();

        //
        // Summary:
        //     Get the dialog window object given its ID name.
        //
        // Parameters:
        //   dialogName:
        //     The dialog ID name or window name.
        //
        // Returns:
        //     Window object pointer.
        Window GetDialogByName(string dialogName);

        //
        // Summary:
        //     Get the dialog window object given its index inside the dialog list.
        //
        // Parameters:
        //   index:
        //     The dialog index as per GetNumOfDialogs().
        //
        // Returns:
        //     Window object pointer.
        Window GetDialogByIndex(int index);

        //
        // Summary:
        //     Return the number of controls
        //
        // Returns:
        //     Number of controls.
        int GetNumOfControls();

        //
        // Summary:
        //     Return the list of existing control names.
        //
        // Returns:
        //     List object with the existing control IDs (names).
        List<string> GetControlNameList();

        //
        // Summary:
        //     Get the user control object given its ID name.
        //
        // Parameters:
        //   controlID:
        //     The control ID name or element name.
        //
        // Returns:
        //     Window user-control pointer.
        UserControl GetControlByName(string controlID);

        //
        // Summary:
        //     Get the user control object given its index inside the dialog list.
        //
        // Parameters:
        //   index:
        //     The dialog index.
        //
        // Returns:
        //     Window user-control pointer.
        UserControl GetControlByIndex(int index);

        //
        // Summary:
        //     Get the user control object given its GenICam SFNC name.
        //
        // Returns:
        //     Window user-control pointer.
        List<UserControl> GetControlBySFNCName(string SFNCName);
    }
}
