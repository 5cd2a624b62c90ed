namespace PatternFinding
{
	/// <summary>
	/// The image axis a detector walks along. X walks along a row and so crosses vertical lines
	/// and edges; Y walks along a column and crosses horizontal ones.
	/// </summary>
	public enum Orientation
	{
		X = 0,
		Y = 1
	}
}
