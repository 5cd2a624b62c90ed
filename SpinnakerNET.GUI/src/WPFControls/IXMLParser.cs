/*
 * Builds controls and dialog helpers from XML and raises GUICompletedEventCallback. It also keeps
 * the polling on/off state and frequency. Callers can then look up the dialogs and controls it
 * made by name, index or SFNC name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    interface IXMLParser : IDisposable
    {
        event XMLParser.GUICreationCompleted GUICompletedEventCallback;

        bool GetPollingEnabled();
        int GetPollingFrequency();
        void SetPollingFrequency(int frequency);

        void EnablePolling();
        void DisablePolling();

        void CreateControls();
        void CreateDialogHelpers();

        
        Window GetDialogByName(string ControlID);
        Window GetDialogByIndex(int index);
        int GetNumOfDialogs();
        List<string> GetDialogNameList();
        

        int GetNumOfControls();
        UserControl GetControlByIndex(int index);
        List<UserControl> GetControlByGenICamSFNCName(string SFNCName);
        List<string> GetControlNameList();
        /// <summary>
        /// Lookup by name returns BaseClass, but lookup by index returns UserControl.
        /// </summary>
        BaseClass GetControlByName(string name);

        BaseClass CreateControlBasedOnControlType(string value, ControlType controlType);
        /// <summary>
        /// Makes a placeholder control for controlID, and isEssential is false by default.
        /// </summary>
        BaseClass CreateDummyControl(string controlID, bool isEssential = false);
    }
}
