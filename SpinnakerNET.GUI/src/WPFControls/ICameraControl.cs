/*
 * Sets the contract for camera-bound controls. Connect ties a control to a named node in a node
 * map. Refresh updates it, and Disconnect releases it. The getters mirror the setters for range,
 * label, tooltip, size, margin, ID, refresh time and decimal places.
 */
using System.Windows;
using SpinnakerNET.GenApi;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interface that every control implements. Defines all the default methods for all the types.
    /// </summary>
    public interface ICameraControl
    {
        /// <summary>
        /// Min and max set the value range the control works with, and GetMin and GetMax read it
        /// back.
        /// </summary>
        void SetMin(double min);
        void SetMax(double max);
        void SetNameLabelBoldness(bool status);
        void SetControlNameLabel(string nameLabel);
        void SetNameLabelVisibility(Visibility visibility);
        void SetToolTip(string tooltip);
        void SetVisibility(Visibility visibility);
        void SetMinimumControlSize(Size newSize);
        void SetMaximumControlSize(Size newSize);
        void SetControlSize(Size newSize);
        void SetControlWidth(double width);
        void SetControlHeight(double height);
        void SetControlID(string id);
        /// <summary>
        /// The parameter is named seconds, and GetRefreshTime returns the same kind of int value.
        /// </summary>
        void SetRefreshTime(int seconds);
        void SetMargin(Thickness margin);

        double GetMin();
        double GetMax();
        bool GetNameLabelBoldness();
        string GetControlNameLabel();
        Visibility GetNameLabelVisibility();
        string GetToolTip();
        Visibility GetVisibility();
        Size GetMinimumControlSize();
        Size GetMaximumControlSize();
        Size GetControlSize();
        double GetControlWidth();
        double GetControlHeight();
        string GetControlID();
        Thickness GetMargin();
        int GetRefreshTime();

        void Refresh();
        /// <summary>
        /// Binds the control to the node called nodeName in nodemap and gives nameLabel as its
        /// label text.
        /// </summary>
        void Connect(INodeMap nodemap, string nodeName, string nameLabel);
        void Disconnect();
        bool GetFeatureAvailability();
        string GetNodeToControl();
        /// <summary>
        /// Sets how many decimal places a numeric value shows, which GetDecimalPlaces reads back.
        /// </summary>
        void SetDecimalPlaces(int decimalPlaces);
        int GetDecimalPlaces();
    }
}
