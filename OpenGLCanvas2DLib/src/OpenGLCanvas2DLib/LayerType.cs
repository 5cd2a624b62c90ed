namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// Depth layers inside one overlay, from the back to the front. GLRenderingService2D divides
	/// the value by 11 and adds it to the overlay's index, so an overlay's layers stay below the
	/// next overlay. Names that stand for the same depth share a value.
	/// </summary>
	public enum LayerType
	{
		Background = 0,
		SceneObjectsBackground = 1,
		Overlay1 = 1,
		AdminLevelArea = 2,
		Overlay2 = 2,
		AdminLevelLine = 3,
		RoiOverlay = 4,
		Overlay4 = 4,
		PrimaryObjectLayer = 5,
		Overlay5 = 5,
		Vectors = 6,
		Vector = 7,
		VectorDots = 8,
		MarkerVector = 8,
		MarkersAndVectors = 9,
		SimpleMarker = 10,
		UI = 11
	}
}
