/*
 * Holds one enabled flag per main-menu entry. The setters are internal, so only this assembly
 * fills it in, and each state hands out copies of its own preset.
 */
namespace EvraRen.Presenter.Base.Services.UiStates
{
    public struct MainMenuState
    {
        public bool CreateNewProjectEnabled { get; internal set; }

        public bool LoadProjectEnabled { get; internal set; }

        public bool SaveProjectEnabled { get; internal set; }

        public bool CloseProjectEnabled { get; internal set; }

        public bool ImportEnabled { get; internal set; }

        public bool ExportEnabled { get; internal set; }

        public bool PresentationSettingsEnabled { get; internal set; }

        public bool CommputationSettingsEnabled { get; internal set; }

        public bool ToolsEnabled { get; internal set; }
    }
}
