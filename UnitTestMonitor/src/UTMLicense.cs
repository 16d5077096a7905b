/*
 * Checks the add-in's license by reading the license and issued-for values from the add-in's local
 * machine registry key and handing them to the license manager given at construction; a static
 * helper compares the issued-for value to a fixed edition name.
 */
namespace UnitTestMonitor
{
	/// <summary>
	/// Summary description for UTMLicense.
	/// </summary>
	public class UTMLicense : Dalvelix.ILicense
	{
		public const string LICENSE_KEY = "license";
		public const string ISSUED_FOR = "issuedFor";

		private Dalvelix.StudioEnvironment m_env = null;
		private Dalvelix.LicenseManager m_license_manager = null;

		public UTMLicense(Dalvelix.StudioEnvironment env, Dalvelix.LicenseManager lm)
		{
			m_env = env;
			m_license_manager = lm;
		}

		public override bool checkLicense()
		{
			// The as casts give null when a value is missing or not a string, and that null is
			// passed on unchanged.
			string license =m_env.localMachineAddinKey.GetValue(LICENSE_KEY) as string;
			string company =m_env.localMachineAddinKey.GetValue(ISSUED_FOR)  as string;
			return m_license_manager.ValidateLicense(license,company);
		}

		/// <summary>
		/// Strip off in case of community edition
		/// </summary>
		public static bool isCommunityEdition(Dalvelix.StudioEnvironment env)
		{
			string company =env.localMachineAddinKey.GetValue(ISSUED_FOR)  as string;
			return company == "Community Edition";
		}
	}
}
