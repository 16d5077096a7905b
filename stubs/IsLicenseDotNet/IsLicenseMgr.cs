// Stand-in for the third-party IsLicenseDotNet licence component (a COM library that
// can't be had here). It always refuses: after any validation the status reads
// "invalid licence", and it makes no key.
using System;

namespace IsLicenseDotNet
{
	/// <summary>Licence key types; the caller only casts a number to it.</summary>
	public enum ELicenseType
	{
	}

	/// <summary>The licence manager: every licence is refused.</summary>
	public class IsLicenseMgrClass
	{
		private const int STATUS_INVALID_LICENSE = 16;

		private string m_productName = null;

		public void Initialize(int pid, string productName, int major, int minor, string key, string guid)
		{
			m_productName = productName;
		}

		public string ValidateLicenseEx(string license, string attached)
		{
			return "No valid license for " + m_productName + ".";
		}

		public int GetStatus()
		{
			return STATUS_INVALID_LICENSE;
		}

		public string CreateLicenseKeyEx2(DateTime expDate, int expDuration, int count, ELicenseType type, string attached)
		{
			throw new NotSupportedException("This licence component makes no keys.");
		}
	}
}
