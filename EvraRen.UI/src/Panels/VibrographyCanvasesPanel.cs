using System;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Windows;
using EvraRen.UI.Base;
using EvraRen.UI.Controls;
using EvraRen.UI.Controls.Overlays;
using EvraRen.UI.Properties;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Overlays;
using OpenGLCanvasBase;

namespace EvraRen.UI.Panels
{
  /// <summary>
  /// A special canvases layout with two canvases arranged vertically.
  /// </summary>
  public partial class VibrographyCanvasesPanel :
    UserControl,
    IVibrographyCanvasesPanelView
  {
    /// <summary>
    /// The instance of the presenter associated with this panel view.
    /// </summary>
    private Lazy<VibrographyPresenter> Presenter;

    private readonly VibrographyGridOverlay _gridOverlayBottom;
    private readonly VibrographyGridOverlay _gridOverlayTop;
    private readonly ImageOverlay _imageOverlayBottom;
    private readonly ImageOverlay _imageOverlayTop;
    private readonly VibrographyLineOverlay _lineOverlayBottom;
    private readonly VibrographyLineOverlay _lineOverlayTop;
    private readonly VibrographyPointOverlay _pointOverlayBottom;
    private readonly VibrographyPointOverlay _pointOverlayTop;

    /// <summary>
    /// Latest phase values, kept so the phase grid can be redrawn when the reference point changes
    /// without waiting for new data.
    /// </summary>
    private double?[] _phases;

    /// <summary>
    /// Construct an <see cref="VibrographyCanvasesPanel"/> object.
    /// </summary>
    public VibrographyCanvasesPanel()
    {
      InitializeComponent();

      // Exit if we're in the Visual Studio designer, we can't draw the OpenGL
      // context there.
      if (FormExtensions.IsInDesignMode()) return;

      SystemSettings systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

      // The flag comes from the debugging settings and is read once, at construction.
      _amplitudeCanvas.InitGL(systemSettings.DebuggingParameters.UseOpenGlDebugContext);
      _phaseCanvas.InitGL(systemSettings.DebuggingParameters.UseOpenGlDebugContext);

      // Do an intial probe to find the optimal zoom levels:
      _amplitudeCanvas.FitToWindow();
      // With AutoRefresh off, redraws happen only through these PropertyChanged handlers and
      // explicit RefreshWindow calls.
      _amplitudeCanvas.AutoRefresh = false;
      _amplitudeCanvas.PropertyChanged += (s, e) => _amplitudeCanvas.RefreshWindow();

      _phaseCanvas.FitToWindow();
      _phaseCanvas.AutoRefresh = false;
      _phaseCanvas.PropertyChanged += (s, e) => _phaseCanvas.RefreshWindow();

      // Create the overlays
      _imageOverlayTop = new ImageOverlay(_amplitudeCanvas, false)
      {
        PseudoColorsTexture = OpenGLCanvasHelper.GetPseudoColorsTexture()
      };
      // Changes to the image overlay redraw only the canvas it belongs to.
      _imageOverlayTop.PropertyChanged += (s, e) => _amplitudeCanvas.RefreshWindow();
      _amplitudeCanvas.RegisterOverlay(_imageOverlayTop);

      _imageOverlayBottom = new ImageOverlay(_phaseCanvas, false)
      {
        PseudoColorsTexture = OpenGLCanvasHelper.GetPseudoColorsTexture()
      };
      _imageOverlayBottom.PropertyChanged += (s, e) => _phaseCanvas.RefreshWindow();
      _phaseCanvas.RegisterOverlay(_imageOverlayBottom);

      _pointOverlayTop = new VibrographyPointOverlay(_amplitudeCanvas);
      _pointOverlayBottom = new VibrographyPointOverlay(_phaseCanvas);

      _lineOverlayTop = new VibrographyLineOverlay(_amplitudeCanvas);
      _lineOverlayBottom = new VibrographyLineOverlay(_phaseCanvas);

      _gridOverlayTop = new VibrographyGridOverlay(_amplitudeCanvas, false);
      // Only the phase grid gets true here, and only it has its ZeroValueIndexChanged handled
      // below.
      _gridOverlayBottom = new VibrographyGridOverlay(_phaseCanvas, true);

      _gridOverlayBottom.ZeroValueIndexChanged += PhaseCanvas_SelectedPointChanged;

      // Runs after every overlay has been created.
      _amplitudeCanvas.RegisterEvents();
      _phaseCanvas.RegisterEvents();
    }

    /// <summary>
    /// Update the values of the amplitudes in the graphs and refreshes their displays.
    /// </summary>
    /// <param name="sender">The object triggering this event.</param>
    /// <param name="e">The new value of the selected point.</param>
    private void PhaseCanvas_SelectedPointChanged(object sender, ZeroValueIndexChangedEventArgs e)
    {
      // The handler body runs through the link rather than directly in the event.
      Link.RunEventHandler(() =>
      {
        // Only the phase grid raises ZeroValueIndexChanged, so only the phase view is redrawn
        // here. It reuses the last phases cached by UpdateValuesInVisiblePrimitives, which are
        // null if no values have arrived yet.
        _gridOverlayBottom.UpdateValues(_phases, UiStrings.phaseStr + " [rad/PI]");
        _phaseCanvas.RefreshWindow();

        // Presenter is a Lazy set in Reinitialize; this call fails if Reinitialize has not run
        // yet.
        Presenter.Value.UpdateVibrographyDataInGraphs(e.ZeroValueIndex);
      });
    }

    #region IPanelView Members

    /// <summary>
    /// A property to access the identity of this window.
    /// </summary>
    public WindowId Id { get; set; }

    /// <summary>
    /// A property to access the <see cref="IUserInterfaceLink"/> for this window.
    /// </summary>
    public IUserInterfaceLink Link { get; set; }

    /// <summary>
    /// Can be set by the view during <see cref="IView.WindowClosing"/> to
    /// veto the closing of the window. Can be used to show a question message
    /// box in the view before the window is closed.
    /// </summary>
    public bool VetoWindowClose { get; set; }

    /// <summary>
    /// This window will be reinitialized with the presenter returned by the given factory.
    /// This method is called by the framework if this window view exists before dependency injection
    /// gets executed.
    /// </summary>
    /// <param name="factory">The factory used for creating the presenter instance.</param>
    public void Reinitialize(IPresenterFactory factory)
    {
      // An existing presenter is reused, so several views can share one; a new one is created only
      // when none is returned.
      Presenter = factory.GetPresenter<VibrographyPresenter>() ?? factory.CreatePresenter<VibrographyPresenter>();
    }

    /// <summary>
    /// Explicitly release resources before closing the window.
    /// </summary>
    public void ReleaseResources()
    {
      // The canvases are disposed here explicitly, ahead of the panel's own Dispose.
      _amplitudeCanvas.Dispose();
      _phaseCanvas.Dispose();
    }

    #endregion IPanelView Members

    #region IVibrographyCanvasesPanelView Members

    /// <summary>
    /// Displays the captured image. This image is simultaneously and synchronously shown in both
    /// overlaying canvases.
    /// </summary>
    /// <param name="frame">The camera frame data to show.</param>
    public void DisplaySceneImage(CameraFrameData frame)
    {
      Link.RunBlocking(() =>
      {
        // A frame without data hides points, lines and grids too, not just the image.
        if (frame == null || frame.Data == null)
        {
          HideEverything();
          return;
        }

        // The top overlay's current texture is passed in so the helper can work on the existing
        // one; the single result is then shared by both overlays so the two views always show the
        // same frame.
        using (var texture = OpenGLCanvasHelper.GetOrUpdateStandaloneTexture(frame, _imageOverlayTop.ImageTexture))
        {
          _imageOverlayTop.ImageTexture = texture;
          _imageOverlayBottom.ImageTexture = texture;
        }

        _imageOverlayTop.Visible = true;
        _imageOverlayBottom.Visible = true;
      });
    }

    /// <summary>
    /// Displays a point in the vibrography view. This point is displayed at the same location in
    /// both overlaying canvases.
    /// </summary>
    /// <param name="name">The name of the point.</param>
    /// <param name="point">The coordinates of the point in the image space.</param>
    public void DisplayPoint(string name, DoublePoint point)
    {
      Link.RunBlocking(() =>
      {
        _pointOverlayTop.UpdatePoint(name, point);
        _pointOverlayBottom.UpdatePoint(name, point);

        _pointOverlayTop.Visible = true;
        _pointOverlayBottom.Visible = true;
      });
    }

    /// <summary>
    /// Displays a line in the vibrography view. This line is displayed at the same location in
    /// both overlaying canvases.
    /// </summary>
    /// <param name="name">The name of the line.</param>
    /// <param name="line">The start and end point of the line in the image space.</param>
    public void DisplayLine(string name, DoubleLine line)
    {
      Link.RunBlocking(() =>
      {
        _lineOverlayTop.UpdateLine(name, line);
        _lineOverlayBottom.UpdateLine(name, line);

        _lineOverlayTop.Visible = true;
        _lineOverlayBottom.Visible = true;
      });
    }

    /// <summary>
    /// Displays a grid in the vibrography view. This grid is displayed at the same location in
    /// both overlaying canvases.
    /// </summary>
    /// <param name="polygonalArea">The vertices defining the grid in the image space.</param>
    /// <param name="validityFlags">Whether the vibration signal in each grid intersection point has a
    /// sufficient signal to noise ratio.</param>
    /// <param name="indices">The indices of the vertices making up the grid.</param>
    public void DisplayGrid(ReferencePolygonalArea polygonalArea, bool[] validityFlags, uint[] indices)
    {
      Link.RunBlocking(() =>
      {
        _gridOverlayTop.UpdateGrid(polygonalArea, validityFlags, indices);
        _gridOverlayBottom.UpdateGrid(polygonalArea, validityFlags, indices);

        _gridOverlayTop.Visible = true;
        _gridOverlayBottom.Visible = true;
      });
    }

    /// <summary>
    /// Updates the values in the visible overlays and refreshes their display.
    /// </summary>
    /// <param name="amplitudes">The amplitude values to show in the amplitude canvas.</param>
    /// <param name="phases">The phase values to show in the phase canvas.</param>
    /// <param name="physicalUnit">The physical unit of the amplitudes displayed.</param>
    public void UpdateValuesInVisiblePrimitives(double?[] amplitudes, double?[] phases, string physicalUnit)
    {
      Link.RunBlocking(() =>
      {
        // Cached before the visibility checks so the phases are kept even when no overlay is
        // visible.
        _phases = phases;

        // Top and bottom overlays are always shown and hidden together, so the top one's
        // visibility decides both. Points and lines read only element 0, so each array needs at
        // least one element whenever one of them is visible.
        if (_pointOverlayTop.Visible)
        {
          _pointOverlayTop.UpdateValue(amplitudes[0], UiStrings.amplitudeStr, physicalUnit);
          // Phase is shown in units of PI radians, e.g. 0.5 means PI/2 rad.
          _pointOverlayBottom.UpdateValue(phases[0], UiStrings.phaseStr, "rad/PI");
        }

        if (_lineOverlayTop.Visible)
        {
          _lineOverlayTop.UpdateValue(amplitudes[0], UiStrings.amplitudeStr, physicalUnit);
          _lineOverlayBottom.UpdateValue(phases[0], UiStrings.phaseStr, "rad/PI");
        }

        if (_gridOverlayTop.Visible)
        {
          // The grid takes the whole arrays, one value per grid point.
          _gridOverlayTop.UpdateValues(amplitudes, UiStrings.amplitudeStr + " [" + physicalUnit + "]");
          _gridOverlayBottom.UpdateValues(phases, UiStrings.phaseStr + " [rad/PI]");
        }
      });
    }

    /// <summary>
    /// Updates the color schemes used in the two different canvases with one linear color scheme for the
    /// amplitude and one circular color scheme for the phase.
    /// </summary>
    /// <param name="colorScale">The linear colors to use for the amplitude. This must be exactly
    /// <code>ScaleCoarseness.LinearHigh</code> in length.</param>
    /// <param name="circularColorScale">The circular colors to use for the phase. This must be exactly
    /// <code>ScaleCoarseness.CircularHigh</code> in length.</param>
    public void SetColorScheme(uint[] colorScale, uint[] circularColorScale)
    {
      Link.RunBlocking(() =>
      {
        // Amplitude uses a linear scale and phase a circular one, since phase wraps around. Array
        // lengths must match the documented ScaleCoarseness values.
        _gridOverlayTop.SetColorScale(OpenGLCanvasHelper.GetColorScaleTexture(colorScale));
        _gridOverlayBottom.SetColorScale(OpenGLCanvasHelper.GetCircularColorScaleTexture(circularColorScale));
      });
    }

    /// <summary>
    /// Hide every object also known as overlay visible in the panel. This means the image,
    /// the points, the lines and the grids.
    /// </summary>
    public void HideEverything()
    {
      _pointOverlayTop.Visible = false;
      _pointOverlayBottom.Visible = false;
      _lineOverlayTop.Visible = false;
      _lineOverlayBottom.Visible = false;
      _gridOverlayTop.Visible = false;
      _gridOverlayBottom.Visible = false;
      // The texture is dropped as well as hidden, so DisplaySceneImage starts from no existing
      // texture after this.
      _imageOverlayTop.ImageTexture = null;
      _imageOverlayTop.Visible = false;
      _imageOverlayBottom.ImageTexture = null;
      _imageOverlayBottom.Visible = false;
    }

    /// <summary>
    /// Refreshes the two canvases in the panel.
    /// </summary>
    public void RefreshCanvases()
    {
      _amplitudeCanvas.RefreshWindow();
      _phaseCanvas.RefreshWindow();
    }

    #region IView Member

    /// <summary>
    /// Sets or gets a value indicating if the view is enabled it means the control can
    /// react on some user input.
    /// </summary>
    bool IView.Enabled
    {
      get { return Enabled; }
      set { Enabled = value; }
    }

    #endregion IView
    #endregion IVibrographyCanvasesPanelView Members
  }
}
