/*
 * Holds service parameters whose identity and validity come only from the COM port settings.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.DataTypes.IO
{
	/// <summary>
	/// <para>Links to the RtssNgService testrig power service</para>
	/// </summary>
	[Serializable]
	public class RtssNgServiceParameters : ServiceParametersBase
	{
		public RtssNgServiceParameters()
		{
			// Created here so that reading UniqueIdentifier on a new instance does not meet a null
			// ComPortParameters.
			ComPortParameters = new ComDataParameters();
		}


		[LocalizedDisplayName(ResourceType.Settings, "comPortParameters")]
		[LocalizedDescription(ResourceType.Settings, "comPortParametersDesc")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ComDataParameters ComPortParameters { get; set; }


		[Browsable(false)]
		public override string UniqueIdentifier
		{
			get { return ComPortParameters.UniqueIdentifier; }
		}

		public override bool Validate()
		{
			// Valid only when the COM port identifier differs from string.Empty.
			return UniqueIdentifier != string.Empty;
		}
	}
}
