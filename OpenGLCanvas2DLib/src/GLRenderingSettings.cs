using System;
using System.Drawing;

/// <summary>
/// As a struct this is copied on assignment, so changing a copy leaves the original settings
/// unchanged.
/// </summary>
public struct GLRenderingSettings
{
    //used for panning
    public PointF ViewOffset;

    //ZoomFactor: 1 indicates that the map should be drawn natively
    //Higher ZoomFactor indicates greater magnification
    public Single ZoomFactor;

    //this is the orientation of the nominal,
    //:   default position of the channel attached
    //:   camera image--in the OpenGLCanvasBase coordinate
    //:   system with (0,0) at the bottom left;
    //:   for many applications, this orientation is (0,0)
    //:   but in the rotated microscope, it is towards the
    //:   top, so (sin(50)), cos(50)) is a good approximation
    public PointF TemplateOrientation;

    //this is the multiplier entered in by the user to apply
    //to the drawn vector field, to make it more visible
    public Single VectorMultiplier;

    //whether or not to flip the template images that are used
    public Boolean FlipHorizontally;
    public Boolean FlipVertically;

    //whether an image shown has been rotated 90-degrees or not
    public Boolean RotateLeft;
    public Boolean RotateRight;

    /// <summary>
    /// Setting both rotation flags cancels out, so the view counts as unrotated, the same as
    /// setting neither.
    /// </summary>
    public Boolean IsRotated =>
      (RotateLeft != RotateRight);

    //X-orientation in the current mode is used for drawing axes for
    //:   the attached channels
    public PointF XAxisOrientation
    {
        get
        {
            PointF X_orientation = new PointF();
            // The result is always one of the four unit vectors (±1,0) or (0,±1), in the canvas
            // system with Y pointing up.
            if (!IsRotated)
            {
                if (!FlipHorizontally)
                {
                    X_orientation = new PointF(1, 0);//drawing to the right
                }
                else
                {
                    X_orientation = new PointF(-1, 0);//drawing to the left
                }
            }
            else if (RotateLeft)
            {
                // The horizontal flip still applies to the X axis after rotation, so it reverses
                // whichever direction the turn produced.
                if (!FlipHorizontally)
                {
                    X_orientation = new PointF(0, 1);//drawing to the top
                }
                else
                {
                    X_orientation = new PointF(0, -1);
                }
            }
            else if (RotateRight)
            {
                if (!FlipHorizontally)
                {
                    X_orientation = new PointF(0, -1);
                }
                else
                {
                    X_orientation = new PointF(0, 1);
                }
            }

            return X_orientation;
        }
    }

    //Y-orientation in the current mode is used for
    //:  drawing axes for the attached channels
    public PointF YAxisOrientation
    {
        get
        {
            PointF Y_orientation = new PointF();

            if (!IsRotated)
            {
                if (!FlipVertically)
                {
                    Y_orientation = new PointF(0, 1);//drawing to the top
                }
                else
                {
                    Y_orientation = new PointF(0, -1);//drawing to the bottom
                }
            }
            else if (RotateLeft)
            {
                // The vertical flip applies only to the Y axis, so either flip can change without
                // affecting the other axis.
                if (!FlipVertically)
                {
                    Y_orientation = new PointF(-1, 0);
                }
                else
                {
                    Y_orientation = new PointF(1, 0);
                }
            }
            else if (RotateRight)
            {
                if (!FlipVertically)
                {
                    Y_orientation = new PointF(1, 0);
                }
                else
                {
                    Y_orientation = new PointF(-1, 0);
                }
            }
            return Y_orientation;
        }
    }

    public Boolean HideLabels;
}
