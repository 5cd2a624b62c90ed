/*
 * Declares the contract a presenter uses to clear, fill and mark the active entry in a project
 * list.
 */
using EvraRen.Presenter.Base;
using System;
using System.Collections.Generic;

namespace EvraRen.Presenter.Panels.Views
{
    public interface IProjectManagementPanelView : IPanelView, IDisposable
    {
        void ClearProjectList();
        void AddProjectNames(IReadOnlyList<string> projectFilePaths);
        void SetActiveProject(string projectName);
    }
}
