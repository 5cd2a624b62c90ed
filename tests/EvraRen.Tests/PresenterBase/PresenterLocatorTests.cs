using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Panels;
using EvraRen.Presenter.Base.Panels.Views;
using EvraRen.Utilities;
using System.Threading;
using NUnit.Framework;

namespace EvraRen.Tests.PresenterBase
{
    /// <summary>
    /// PresenterLocator as 030's windows use it: views are registered, presenters created by type
    /// and built through their one protected constructor, then initialized together.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class PresenterLocatorTests
    {
        public interface ICameraTestView : IView
        {
        }

        private sealed class CameraTestView : TestView, ICameraTestView
        {
            public CameraTestView(int camStorageIndex)
                : base(new WindowId(typeof(ICommonApplicationMainView), camStorageIndex, 2, SceneGroupConfigType.Mono, 0))
            {
            }
        }

        /// <summary>A presenter of one scene's camera views (024's SceneProjectPresenter).</summary>
        public class CameraViewsPresenter : SceneProjectPresenter<ICameraTestView>
        {
            protected CameraViewsPresenter(ApplicationUiServices appServices, ICameraTestView[] views)
                : base(appServices, views)
            {
            }

            public IReadOnlyList<ICameraTestView> Views => _views;
        }

        public class TwoConstructorsPresenter : CameraViewsPresenter
        {
            protected TwoConstructorsPresenter(ApplicationUiServices appServices, ICameraTestView[] views)
                : base(appServices, views)
            {
            }

            protected TwoConstructorsPresenter(ApplicationUiServices appServices)
                : base(appServices, null)
            {
            }
        }

        [Test]
        public void PresentersAreBuiltWithTheirViewsByInterfaceAndTwoConstructorsAreRefused()
        {
            using (var env = new UiEnvironment())
            {
                env.ImportProject(2);
                var panel = new ServicesPanelTestView();
                var camera1 = new CameraTestView(1);
                var camera0 = new CameraTestView(0);
                // Registered out of camera order.
                var locator = env.CreateLocator(camera1, panel, camera0);

                var servicesPresenter = locator.CreatePresenter<IOServicesPanelPresenter>();
                var cameraPresenter = locator.CreatePresenter<CameraViewsPresenter>();
                var refused = Assert.Throws<ArgumentException>(() => locator.CreatePresenter<TwoConstructorsPresenter>());
                Assert.AreEqual("Presenter must have exactly one protected constructor: Presenter = TwoConstructorsPresenter", refused.Message);

                locator.InitializePresentersIfNotInitialized();
                CollectionAssert.AreEqual(new[] { camera0, camera1 }, cameraPresenter.Value.Views, "array ordered by camera index");
                Assert.IsNotNull(servicesPresenter.Value);
                Assert.AreEqual(1, panel.ShownLists.Count, "the panel presenter showed the service list on opening");
                CollectionAssert.IsEmpty(panel.ShownLists.Single());

                locator.ReleasePresentersIfInitialized();
                Assert.IsFalse(((IInitializablePresenter)cameraPresenter.Value).Initialized);
            }
        }
    }
}
