using System.Security.Policy;
using System.Security.Permissions;
using Microsoft.Win32;

namespace Dalvelix
{
	#region Abstract class ILicense

	/// <summary>
	/// Abstract class for license checking.
	/// </summary>
	abstract public class ILicense
	{
		/// <summary>
		/// Check if license is valid.
		/// </summary>
		/// <returns>True if license is valid, false otherwise.</returns>
		abstract public bool checkLicense();
	}

	#endregion
}
