/*
 * Abstract base for service parameter sets. The XmlInclude attributes let XmlSerializer write and
 * read the listed derived types through members typed as this base.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.IO
{
	/// <summary>
	/// <para>Used for all services. This message identifies the parameters used by this service</para>
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(AnalogOutputServiceParameters))]
	[XmlInclude(typeof(ApiServiceParameters))]
	[XmlInclude(typeof(DoliSerialServiceParameters))]
	[XmlInclude(typeof(DigitalOutputServiceParameters))]
	[XmlInclude(typeof(RtssNgServiceParameters))]
	[XmlInclude(typeof(TestRigOutputServiceParameters))]
	public abstract class ServiceParametersBase : MemberwiseEqualityAndClonableObject
	{
		/// <summary>
		/// Derived types supply the identity; the COM-port type returns its port's identifier.
		/// </summary>
		public abstract string UniqueIdentifier { get; }

		public abstract bool Validate();

		protected ServiceParametersBase()
		{
			// Every construction, including one done by a deserializer, draws a new id from the
			// shared provider. A serialized ServiceId then overwrites it through the public
			// setter.
			ServiceId = UniqueIdService.Instance.SystemIdProvider.GetId(SystemUniqueIdType.ServiceParameters);
		}

		[Browsable(false)]
		public bool RanBeforeAppClosing { get; set; }
		
		[Browsable(false)]
		public int ServiceId { get; set; }
	}
}
