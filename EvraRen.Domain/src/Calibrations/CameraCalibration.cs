using EvraRen.Domain.DataTypes;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.DomainTools;
using System;
using System.Drawing;
using System.IO;
using SS = EvraRen.Domain.DataTypes.SceneFilePaths;

namespace EvraRen.Domain.Calibrations
{
	public abstract class CameraCalibrationBase : ICloneable
	{
		protected abstract int CameraCount { get; }
		public abstract double ReprojectionError { get; }

		/// <summary>
		/// Saves camera calibration to xml file.
		/// </summary>
		/// <param name="xmlFilePath">Path of xml file</param>
		public abstract void Save(string xmlFilePath);
		/// <summary>
		/// Clones camera calibration object
		/// </summary>
		/// <returns>Returns cloned object</returns>
		public abstract object Clone();

		/// <summary>
		/// Subclasses may assume the array length equals CameraCount. The public entry points check
		/// this.
		/// </summary>
		protected abstract bool CanFitAoi(Rectangle[] aois);
		protected abstract void ApplyAoiCorrection(Rectangle[] aoiCorrection);
		protected abstract void ChangeAoi(Rectangle[] newRoi);

		/// <summary>
		/// Detects and repairs eventual mismatch of calibration parameters and cameras' AOIs
		/// </summary>
		/// <param name="aois">Cameras' AOIs</param>
		/// <returns>
		/// Returns true if correction was applied, otherwise the method returns false.
		/// </returns>
		internal bool DetectAndRepairAoiCalibration(Rectangle[] aois)
		{
			if(aois == null)
			{
				throw new ArgumentNullException("aois");
			}

			if(aois.Length != CameraCount)
			{
				throw new System.InvalidOperationException("Calibration object instantiated with different number of cameras.");
			}

			if(CanFitAoi(aois))
			{
				return false;
			}

			// Negating the offset turns the calibration's own AOI back into the full sensor frame,
			// while the width and height are kept.
			Rectangle[] aoiCorrection = Array.ConvertAll(aois, item => new Rectangle( -item.X, -item.Y, item.Width, item.Height));
			ApplyAoiCorrection(aoiCorrection);

			return true;
		}

		internal void SetAoi(Rectangle[] aois)
		{
			if(aois == null)
			{
				throw new ArgumentNullException("aois");
			}

			if(aois.Length != CameraCount)
			{
				throw new System.InvalidOperationException("Calibration object instantiated with different number of cameras.");
			}

			ChangeAoi(aois);
		}

		/// <summary>
		/// An AOI counts as fitting when it starts at 0, or when its far edge stays below twice the
		/// principal point. That is roughly the full sensor width, so an offset AOI is only taken
		/// as already applied if it still lies inside the sensor.
		/// </summary>
		protected static bool CanFitAoi(System.Drawing.Rectangle aoi, CameraCalibration_NET.CameraInfo calibration)
		{
			return (aoi.X == 0 || (float)(aoi.X + aoi.Width) < (2.0F * calibration.CameraMatrix.CenterX)) &&
				   (aoi.Y == 0 || (float)(aoi.Y + aoi.Height) < (2.0F * calibration.CameraMatrix.CenterY));
		}
	}

	/// <summary>
	/// Calibration is the AOI-adjusted working copy, and BaseCalibration is the full-sensor one.
	/// Both point to the same object until an AOI is set.
	/// </summary>
	public abstract class CameraCalibration<DomainT> : CameraCalibrationBase, IUnique where DomainT : class
	{
		/// <summary>
		/// Loads the value saved in XML into specific type internal dictionary.
		/// This information is used in Fit() method.
		/// </summary>		
		protected abstract DomainT LoadDic(string xmlFilePath);

		public abstract ProjectUniqueIdType UniqueIdType { get; }

		/// <summary>
		/// Creates a camera calibration.
		/// </summary>
		/// <param name="id">Id of camera calibration instance</param>
		/// <param name="cameraInfo">Camera's calibration info</param>
		protected CameraCalibration(int id, DomainT cameraInfo)
		{
			Id = id;
			InitCameraInfo(cameraInfo);
		}

		/// <summary>
		/// Creates a camera calibration.
		/// </summary>
		/// <param name="id">Id of camera calibration instance</param>
		/// <param name="xmlFilePath">XML file location from which calibration will be read.</param>
		[System.Diagnostics.DebuggerHidden]
		protected CameraCalibration(int id, string xmlFilePath)
		{
			Id = id;

			InitCameraInfo(LoadDic(xmlFilePath));
		}

		/// <summary>
		/// Creates a camera calibration.
		/// </summary>
		/// <param name="cameraInfo">Camera's calibration info</param>
		protected CameraCalibration(DomainT cameraInfo)
		{
			// Calls the abstract UniqueIdType from the base constructor, so an override must not
			// depend on state set in the subclass constructor.
			Id = UniqueIdService.Instance.ProjectIdProvider.GetId(UniqueIdType);
			InitCameraInfo(cameraInfo);
		}

		/// <summary>
		/// Creates a camera calibration.    
		/// </summary>
		/// <param name="xmlFilePath">XML file location from which calibration will be read.</param>
		[System.Diagnostics.DebuggerHidden]
		protected CameraCalibration(string xmlFilePath)
		{
			Id = UniqueIdService.Instance.ProjectIdProvider.GetId(UniqueIdType);
			InitCameraInfo(LoadDic(xmlFilePath));
		}

		protected internal DomainT Calibration { get; protected set; }

		/// <summary>
		/// This property keeps "the original and unmodified base calibration object", i.e. for all cameras.
		/// If full CMOS camera is used (not some AOI) it is the same as CameraCalibration, but if some AOI
		/// used the BaseCalibration still represents calibration for full ROI size, while CameraCalibration
		/// represents calibration that has been changed accordingly to camera AOIs. Motivation is to prevent
		/// staircase effect.
		/// </summary>
		protected DomainT BaseCalibration { get; set; }

		private void InitCameraInfo(DomainT cameraInfo)
		{
			if(cameraInfo == null)
				throw new ArgumentNullException("cameraInfo");

			Calibration = BaseCalibration = cameraInfo;
		}

		/// <summary>
		/// Saves under the path derived from this calibration's Id and returns that path.
		/// </summary>
		internal string Save(SS paths)
		{
			var path = paths.GetCameraCalibrationXmlFilePath(Id);
			Save(path);
			return path;
		}
		internal string Save(SS paths, int cameraId)
		{
			var path = paths.GetCameraCalibrationXmlFilePath(cameraId, Id);
			Save(path);
			return path;
		}

		public int Id { get; private set; }

		public override string ToString()
		{
			return Calibration.ToString();
		}
	}

	public class MonoCameraCalibration : CameraCalibration<CameraCalibration_NET.MonoCalibrationInfo>
	{
		/// <summary>
		/// Creates a camera calibration.
		/// </summary>
		/// <param name="id">Id of camera calibration instance</param>
		/// <param name="cameraInfo">Camera's calibration info</param>
		/// <param name="baseCameraInfo">Camera's base calibration info</param>
		private MonoCameraCalibration(int id, CameraCalibration_NET.MonoCalibrationInfo cameraInfo, CameraCalibration_NET.MonoCalibrationInfo baseCameraInfo)
			: base(id, baseCameraInfo)
		{
			// Replaces the working calibration that the base constructor set from baseCameraInfo.
			// This keeps both objects when cloning.
			Calibration = cameraInfo ?? throw new ArgumentNullException("cameraInfo");
		}

		/// <summary>
		/// Creates a camera calibration.
		/// </summary>
		/// <param name="cameraInfo">Camera's calibration info</param>
		internal MonoCameraCalibration(CameraCalibration_NET.MonoCalibrationInfo cameraInfo) : base(cameraInfo) { }
		/// <summary>
		/// Creates a camera calibration.
		/// </summary>
		/// <param name="id">Id of camera calibration instance</param>
		/// <param name="paths">Scene file paths information</param>
		[System.Diagnostics.DebuggerHidden]
		internal MonoCameraCalibration(int id, SS paths)
			: base(id, xmlFilePath: paths.GetCameraCalibrationXmlFilePath(id)) { }
		/// <summary>
		/// Creates a camera calibration.
		/// </summary>
		/// <param name="id">Id of camera calibration instance</param>
		/// <param name="paths">Scene file paths information</param>
		/// <param name="cameraId">Id of camera for which the calibration is being created</param>
		[System.Diagnostics.DebuggerHidden]
		internal MonoCameraCalibration(int id, SS paths, int cameraId)
			: base(id, xmlFilePath: paths.GetCameraCalibrationXmlFilePath(cameraId, id)) { }
		/// <summary>
		/// Creates a camera calibration.
		/// </summary>
		/// <param name="xmlFilePath">XML file location from which calibration will be read.</param>
		[System.Diagnostics.DebuggerHidden]
		public MonoCameraCalibration(string xmlFilePath) : base(xmlFilePath) { }

		protected override int CameraCount { get { return 1; } }

		/// <summary>
		/// Calibrations without properties report an error of 0.
		/// </summary>
		public override double ReprojectionError { get { return (Calibration.Properties != null) ? Calibration.Properties.ReprojectionError : 0; } }

		public override ProjectUniqueIdType UniqueIdType { get { return ProjectUniqueIdType.MonoCameraCalibrationId; } }

		protected override bool CanFitAoi(Rectangle[] aois)
		{
			return CanFitAoi(aois[0], BaseCalibration.Cameras[0]);
		}
		protected override void ApplyAoiCorrection(Rectangle[] aoiCorrection)
		{
			// Only the base is changed. Calibration keeps its old value until SetAoi calls
			// ChangeAoi.
			BaseCalibration = BaseCalibration.CreateAoiCalibration(aoiCorrection[0]);
		}
		protected override void ChangeAoi(Rectangle[] newRoi)
		{
			Rectangle aoi = newRoi[0];
			// An empty AOI means the full sensor, so the base is used as it is. Otherwise a new
			// AOI calibration is always derived from the base, never from an earlier derived one.
			Calibration = (aoi.IsEmpty) ? BaseCalibration : BaseCalibration.CreateAoiCalibration(aoi);
		}

		[System.Diagnostics.DebuggerHidden]
		protected override CameraCalibration_NET.MonoCalibrationInfo LoadDic(string xmlFilePath)
		{
			// Any failure while loading, including a missing file, is reported as
			// FileNotFoundException. The original exception is not kept.
			try
			{
				if(File.Exists(xmlFilePath))
					return CameraCalibration_NET.MonoCalibrationInfo.Load(xmlFilePath);
			}
			catch (Exception)
			{
			}

			throw new System.IO.FileNotFoundException("Specified camera calibration file failed to load.");
		}

		public override void Save(string xmlFilePath)
		{
			// Saves the full-sensor base, so a reload never stacks an AOI on top of one already
			// applied.
			BaseCalibration.Save(xmlFilePath);
		}

		public override object Clone()
		{
			// Clones both objects, so the copy's AOI state is independent of this one.
			return new MonoCameraCalibration(Id, Calibration.Clone(), BaseCalibration.Clone());
		}
	}
}
