/*
 * Modal view that sets up its combo boxes and lists graph presets, which it receives as a
 * read-only list.
 */
using System.Collections.Generic;

using EvraRen.Presenter.Base;
using EvraRen.Presenter.Services;


namespace EvraRen.Presenter.Dialogs.Views
{
  /// <summary>
  /// View of 'GraphConfigurator' modal dialog.
  /// </summary>
  public interface IGraphConfiguratorView : IModalDialog
  {
    void InitializeComboboxes();
    void PopulateGraphPresetList(IReadOnlyList<GraphPreset> presets);
  }
}
