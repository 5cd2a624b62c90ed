// Stand-in for the Sentinel HASP .NET API (namespace Aladdin.HASP), which no package registry
// serves. It holds only the members EvraRen.LicenseManager's SentinelHasp calls, and it always
// refuses: no key is ever found, every call returns HaspStatus.HaspNotFound and leaves its outputs
// empty. There is no way, for a program or a test, to make it succeed.
using System;

namespace Aladdin.HASP
{
	/// <summary>
	/// Status codes of the HASP calls. Only StatusOk means success; this stand-in never returns it.
	/// </summary>
	public enum HaspStatus
	{
		StatusOk = 0,
		HaspNotFound = 7
	}

	/// <summary>
	/// Files in the key's memory.
	/// </summary>
	public enum HaspFileId
	{
		ReadWrite = 0xfff4
	}

	/// <summary>
	/// The feature a session logs in to.
	/// </summary>
	public sealed class HaspFeature
	{
		public static readonly HaspFeature Default = new HaspFeature();

		private HaspFeature()
		{
		}
	}

	/// <summary>
	/// A session to a HASP key. No key is ever present, so no session is ever opened.
	/// </summary>
	public class Hasp
	{
		/// <summary>
		/// Format of GetSessionInfo that asks for the key's information.
		/// </summary>
		public static readonly string KeyInfo = "<haspformat format=\"keyinfo\"/>";

		public Hasp(HaspFeature feature)
		{
		}

		public bool IsLoggedIn()
		{
			return false;
		}

		public HaspStatus Login(string vendorCode, string scope)
		{
			return HaspStatus.HaspNotFound;
		}

		public HaspStatus Logout()
		{
			return HaspStatus.HaspNotFound;
		}

		public HaspStatus GetSessionInfo(string format, ref string info)
		{
			info = null;
			return HaspStatus.HaspNotFound;
		}

		public HaspStatus GetRtc(ref DateTime time)
		{
			time = DateTime.MinValue;
			return HaspStatus.HaspNotFound;
		}

		public HaspFile GetFile(HaspFileId fileId)
		{
			return new HaspFile();
		}
	}

	/// <summary>
	/// A file in the key's memory. Without a key nothing can be read or written.
	/// </summary>
	public class HaspFile
	{
		internal HaspFile()
		{
		}

		public HaspStatus FileSize(ref int size)
		{
			size = 0;
			return HaspStatus.HaspNotFound;
		}

		public HaspStatus Read(byte[] buffer, int offset, int length)
		{
			return HaspStatus.HaspNotFound;
		}

		public HaspStatus Write(byte[] buffer, int offset, int length)
		{
			return HaspStatus.HaspNotFound;
		}
	}
}
