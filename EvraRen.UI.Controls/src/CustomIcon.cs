namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Icon shown by <see cref="CustomIconControl"/>; each value but None maps to the system icon
    /// of the same name.
    /// </summary>
    public enum CustomIcon
    {
        None,
        Application,
        Asterisk,
        Error,
        Exclamation,
        Hand,
        Information,
        Question,
        Shield,
        Warning,
        WinLogo
    }
}
