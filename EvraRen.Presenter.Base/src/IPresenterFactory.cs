/*
 * Hands out presenters wrapped in Lazy, either by exact type or created as T and exposed as its
 * base type BaseT.
 */
using System;

namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Provides presenters for views.
    /// </summary>
    public interface IPresenterFactory
    {
        Lazy<T> GetPresenter<T>() where T : IInitializablePresenter;

        Lazy<BaseT> CreatePresenter<T, BaseT>() where T : IInitializablePresenter, BaseT where BaseT : IInitializablePresenter;

        Lazy<T> CreatePresenter<T>() where T : IInitializablePresenter;
    }
}
