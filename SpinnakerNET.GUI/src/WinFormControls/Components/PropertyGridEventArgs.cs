namespace SpinnakerNET.GUI.WinFormControls.Components
{
}
