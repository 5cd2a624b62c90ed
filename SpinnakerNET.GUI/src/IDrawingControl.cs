namespace SpinnakerNET.GUI
{
  /// <summary>
  /// Contract for the live image view; the camera is attached through SetCamera before Start, Snap
  /// or Stop are used.
  /// </summary>
  interface IDrawingControl
  {
    /**
    * Connect to a camera, and define whether it should be on acquisition or not
    * @param[in] camera The camera we want to connect the UI to.
    * @param[in] BeginAcquisition Does the camera need to enter acquisition after the connection?
    * @return boolean that says whether the connection was succesful or not.
    */
    bool SetCamera(IManagedCamera camera, bool BeginAcquisition);

    /**
    * Begin the continuous acquisition of images from the camera.
    * @return void --> throws exception if somenthing is wrong.
    */
    void Start();

    
    /**
    * Take a snapshot from the camera
    * @return true if snap succesful and false otherwise.
    */
    bool Snap();

    /**
    * Stop the camera acquisition
    * @return true if stop succesful and false otherwise.
    */
    bool Stop();


    /**
   * Enable or disable the rendering of images on screen.
   * @param[in] drawImage Defines whether the image should be rendered or not
   * @return void
   */
    void EnableDrawImage(bool drawImage);

    /**
    * Define whether to draw a cross hair in the middle of the drawable surface or not?
    * @param[in] DrawCrossHair Defines whether to draw a cross hair in the middle of the drawable surface or not?
    * @return void
    */
    void SetDrawCrosshair(bool DrawCrossHair);

    /**
    * Stretch the image to fit the window if it should be either zoomed and cropped or stretched to fit the window.
    * @param[in] enable Defines whether the image should "stretch to fit" into the drawable surface.
    * @return void
    */
    void SetStretchToFit(bool enable);

    /**
    * Set the rotation angle of the drawing
    * @param[in] angle The angle at which the image will be rotated. Values --> 0, 90, 180 or 270
    * @return void
    */
    void SetRotationAngle(uint angle);


    /**
    * Save drawn image to a .bmp for now
    * @return void
    */
    void SaveImage();

    /**
    * Perform the necessary deallocation and cleaning of variables to avoid memory leaks.
    * @return void
    */
    void CleanUp();

    /**
    * Set whether the information labels inside the drawing control should follow the mouse or display the pixel value data at a
    * fixed position on the top, center of the drawable surface.
    * @param[in] enable boolean that defines whether the information labels inside the drawing control should follow the mouse or not
    * @return void
    */
    void SetCursorTracking(bool enable);

    /**
    * Perform disconnection operations of the drawing control object.
    * @return void
    */
    void Disconnect();

    /**
    * Set the rendering method for the display
    * @param[in] HWRenderingEnabled Hardware rendering enabled or not
    * @return void
    */
    void SetRenderingMethod(bool HWRenderingEnabled);

    /**
    * Make the histogram window visible or not
    * @return void
    */
    void ToggleHistogramWindow();

    /**
    * Make the recording window visible or not
    * @return void
    */
    void ToggleRecordingWindow();

    /**
    * Zoom into the drawn image
    * @return void
    */
    void ZoomIn();

    /**
    * Zoom out of the drawn image
    * @return void
    */
    void ZoomOut();

    /**
    * Make the Loupe tool visible or not
    * @return void
    */
    void ToggleLoupeTool();
    
    /**
    * Get the Image holding status flag
    * @return boolean that says whether the image is being held or not
    */
    bool GetImageHoldingStatus();
  }
}
