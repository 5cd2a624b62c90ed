using System;
using OxyPlot;
using OxyPlot.Axes;
using EvraRen.Utilities;

namespace EvraRen.UI.Charts.Common
{
	/// <summary>
	/// Wrapper class for an axis
	/// </summary>
	public class AxisWrapper : IAxis
	{
		private readonly PlotModel _plotModel;

		/// <summary>
		/// Creating an instance of the axis chart item
		/// </summary>
		/// <param name="axis">axis</param>
		/// <param name="plotModel">plot model</param>
		public AxisWrapper(Axis axis, PlotModel plotModel)
		{
			if (axis == null)
			{
				throw new ArgumentNullException("axis");
			}
			
			if (plotModel == null)
			{
				throw new ArgumentNullException("plotModel");
			}

			AssociatedAxis = axis;
			_plotModel = plotModel;
			// The constructor adds the axis to the plot model itself.
			_plotModel.Axes.Add(axis);
			axis.AxisChanged += OnAxisChanged;
		}

		/// <summary>
		/// Event handler for axis change event
		/// </summary>
		internal event EventHandler<AxisChangedEventArgs> AxisChanged;

		/// <summary>
		/// Access to OxyPlot axis
		/// </summary>
		internal Axis AssociatedAxis { get; set; }

		/// <summary>
		/// getter/setter of Title property
		/// </summary>
		public string Title
		{
			get { return AssociatedAxis.Title; }
			set
			{
				AssociatedAxis.Title = value;
			}
		}

		/// <summary>
		/// getter/setter of Key property
		/// </summary>
		public string Key
		{
			get { return AssociatedAxis.Key; }
			set
			{
				AssociatedAxis.Key = value;
			}
		}

		/// <summary>
		/// getter for ActualMinimum property
		/// </summary>
		public double ActualMinimum
		{
			get
			{
				return AssociatedAxis.ActualMinimum;
			}
		}

		/// <summary>
		/// getter for ActualMaximum
		/// </summary>
		public double ActualMaximum
		{
			get
			{
				return AssociatedAxis.ActualMaximum;
			}
		}

		/// <summary>
		/// getter/setter for Minimum property
		/// </summary>
		public double Minimum
		{
			get { return AssociatedAxis.Minimum; }
			set
			{
				AssociatedAxis.Minimum = value;
			}
		}

		/// <summary>
		/// getter/setter for Maximum property
		/// </summary>
		public double Maximum
		{
			get { return AssociatedAxis.Maximum; }
			set
			{
				AssociatedAxis.Maximum = value;
			}
		}

		/// <summary>
		/// getter/setter for MajorStep property
		/// </summary>
		public double MajorStep
		{
			get { return AssociatedAxis.MajorStep; }
			set
			{
				AssociatedAxis.MajorStep = value;
			}
		}

		/// <summary>
		/// getter/setter for MinorStep property
		/// </summary>
		public double MinorStep
		{
			get { return AssociatedAxis.MinorStep; }
			set
			{
				AssociatedAxis.MinorStep = value;
			}
		}

		/// <summary>
		/// getter/setter for StringFormat
		/// </summary>
		public string StringFormat
		{
			get { return AssociatedAxis.StringFormat; }
			set
			{
				AssociatedAxis.StringFormat = value;
			}
		}

		/// <summary>
		/// getter/setter for UseSuperExponentialFormat
		/// </summary>
		public bool UseSuperExponentialFormat
		{
			get { return AssociatedAxis.UseSuperExponentialFormat; }
			set
			{
				AssociatedAxis.UseSuperExponentialFormat = value;
			}
		}

		/// <summary>
		/// Sets the axis type
		/// </summary>
		public void SetAxisType(AxisType type)
		{
			// Replaces the axis object. Only the properties copied below carry over; Key, Minimum
			// and Maximum start at the new axis' defaults.
			Axis axis;
			switch (type)
			{
				case AxisType.Linear:
					axis = new LinearAxis();
					break;
				
				case AxisType.Logarithmic:
					axis = new LogarithmicAxis();
					break;
				
				case AxisType.Category:
					axis = new CategoryAxis();
					break;
				
				default:
					// Any other type throws ChartException before anything is changed, leaving the
					// current axis in place.
					throw new ChartException("Axis type " + type + " is not implemented.");
			}

			axis.Title = AssociatedAxis.Title;
			axis.Position = AssociatedAxis.Position;
			axis.MajorGridlineStyle = AssociatedAxis.MajorGridlineStyle;
			axis.ClipTitle = AssociatedAxis.ClipTitle;
			axis.MajorStep = AssociatedAxis.MajorStep;
			axis.MinorStep = AssociatedAxis.MinorStep;
			axis.IsZoomEnabled = AssociatedAxis.IsZoomEnabled;
			axis.IsPanEnabled = AssociatedAxis.IsPanEnabled;
			axis.UseSuperExponentialFormat = AssociatedAxis.UseSuperExponentialFormat;
			axis.StringFormat = AssociatedAxis.StringFormat;
			// Events of the new axis are re-raised through OnAxisChanged with this wrapper as the
			// sender.
			axis.AxisChanged += OnAxisChanged;

			// The old axis is removed before the new one is added, so the model holds one axis for
			// this wrapper.
			_plotModel.Axes.Remove(AssociatedAxis);
			_plotModel.Axes.Add(axis);
			AssociatedAxis.AxisChanged -= AxisChanged;
			// From here on, every property of this wrapper addresses the new axis.
			AssociatedAxis = axis;
		}

		/// <summary>
		/// Adding new axis labels
		/// </summary>
		/// <param name="labels">axis labels to be added</param>
		public void AddAxisLabels(string[] labels)
		{
			if (labels == null)
			{
				throw new ArgumentNullException("labels");
			}

			// Labels are accepted only on a category axis, so call SetAxisType(Category) first.
			// Labels are appended, so adding the same set twice duplicates them.
			var catAxis = AssociatedAxis as CategoryAxis;
			if (catAxis == null)
			{
				throw new ChartException("Axis type must be AxisType.Category for labels settings");
			}
			labels.ForEach(item => catAxis.Labels.Add(item));
		}

		/// <summary>
		/// enables interactivity.
		/// </summary>
		/// <param name="enabled">enables interactivity on or off</param>
		public void EnableInteractivity(bool enabled)
		{
			// Zoom and pan are always switched together.
			AssociatedAxis.IsZoomEnabled = enabled;
			AssociatedAxis.IsPanEnabled = enabled;
		}
		
		private void OnAxisChanged(object sender, AxisChangedEventArgs e)
		{
			AxisChanged.SafeInvoke(this, e);
		}
	
	}
}
