using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// The settings of one correlation step: template (subset) size in pixels, the search effort,
	/// the interpolation of sub-pixel grey values and the shape parameters the template may take.
	/// </summary>
	[Serializable]
	[DataContract]
	public class CorrelationOptions
	{
		public CorrelationOptions()
		{
			TemplateSizeWidth = 21;
			TemplateSizeHeight = 21;
			Speed = CorrelationSpeed.Normal;
			Interpolation = CorrelationInterpolation.BSpline;
			Parameters = CorrelatedParameters.FullAffine;
		}

		[DataMember]
		public int TemplateSizeWidth { get; set; }

		[DataMember]
		public int TemplateSizeHeight { get; set; }

		[DataMember]
		public CorrelationSpeed Speed { get; set; }

		[DataMember]
		public CorrelationInterpolation Interpolation { get; set; }

		[DataMember]
		public CorrelatedParameters Parameters { get; set; }

		public CorrelationOptions Clone()
		{
			return (CorrelationOptions)MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			var other = obj as CorrelationOptions;
			return other != null && other.GetType() == GetType() &&
				TemplateSizeWidth == other.TemplateSizeWidth && TemplateSizeHeight == other.TemplateSizeHeight &&
				Speed == other.Speed && Interpolation == other.Interpolation && Parameters == other.Parameters;
		}

		public override int GetHashCode()
		{
			return ((TemplateSizeWidth * 397 ^ TemplateSizeHeight) * 397 ^ (int)Speed) * 397 ^ (int)Interpolation * 31 ^ (int)Parameters;
		}

		public override string ToString()
		{
			return String.Empty;
		}
	}

	/// <summary>
	/// Incremental correlation: after this many images the image being correlated becomes the new
	/// reference, and later results are chained onto it. Zero keeps the first reference image.
	/// </summary>
	[Serializable]
	[DataContract]
	public class IncrementalCorrelationOptions
	{
		[DataMember]
		[DicLocalizedDisplayName("IncrementalCorrelationOptions_ImagesBetweenReferenceImageResetsDn")]
		[DicLocalizedDescription("IncrementalCorrelationOptions_ImagesBetweenReferenceImageResets")]
		public int ImagesBetweenReferenceImageResets { get; set; }

		public IncrementalCorrelationOptions Clone()
		{
			return (IncrementalCorrelationOptions)MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			var other = obj as IncrementalCorrelationOptions;
			return other != null && other.ImagesBetweenReferenceImageResets == ImagesBetweenReferenceImageResets;
		}

		public override int GetHashCode()
		{
			return ImagesBetweenReferenceImageResets;
		}

		public override string ToString()
		{
			return String.Empty;
		}
	}

	/// <summary>
	/// What a correlator in one camera uses: the step options, incremental resets and the loss
	/// guard (extra templates around each point that keep it when its own template is lost).
	/// </summary>
	public class CorrelationOptions2D : IDisposable
	{
		public CorrelationOptions2D()
		{
			Options = new CorrelationOptions();
			Incremental = new IncrementalCorrelationOptions();
			CorrelationLossGuard_ = CorrelationLossGuard.Disabled;
		}

		internal CorrelationOptions Options { get; private set; }

		internal IncrementalCorrelationOptions Incremental { get; private set; }

		public CorrelationLossGuard CorrelationLossGuard_ { get; set; }

		public void SetCorrelationOption(CorrelationOptions options)
		{
			if (options == null) throw new ArgumentNullException("options");
			Options = options.Clone();
		}

		public void SetIncrementalOptions(IncrementalCorrelationOptions options)
		{
			if (options == null) throw new ArgumentNullException("options");
			Incremental = options.Clone();
		}

		internal CorrelationOptions2D Clone()
		{
			return new CorrelationOptions2D
			{
				Options = Options.Clone(),
				Incremental = Incremental.Clone(),
				CorrelationLossGuard_ = CorrelationLossGuard_
			};
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// What a stereo correlator uses: options for following the points in time in the left camera,
	/// options for finding them in the right camera, and the largest triangulation error (in pixels
	/// of reprojection) a point may have before it is dropped.
	/// </summary>
	public class CorrelationOptions3D : IDisposable
	{
		public CorrelationOptions3D()
		{
			InTime = new CorrelationOptions2D();
			Stereo = new CorrelationOptions2D();
			MaximumAcceptedTriangulationError = 2.0;
		}

		internal CorrelationOptions2D InTime { get; private set; }

		internal CorrelationOptions2D Stereo { get; private set; }

		public double MaximumAcceptedTriangulationError { get; set; }

		public CorrelationLossGuard CorrelationLossGuard_
		{
			get { return InTime.CorrelationLossGuard_; }
			set { InTime.CorrelationLossGuard_ = value; Stereo.CorrelationLossGuard_ = value; }
		}

		public void SetCorrelationOption(CorrelationOptions options)
		{
			InTime.SetCorrelationOption(options);
		}

		public void SetStereoCorrelationOption(CorrelationOptions options)
		{
			Stereo.SetCorrelationOption(options);
		}

		public void SetIncrementalOptions(IncrementalCorrelationOptions options)
		{
			InTime.SetIncrementalOptions(options);
		}

		public void Dispose()
		{
		}
	}
}
