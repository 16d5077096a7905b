using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Configuration view of the "unit_test_project" group: how test projects, suites and cases
	/// are named. Names and folders may hold build macros, which UTMConfiguration expands.
	/// </summary>
	public class UnitTestSection: Section
	{
		private const string TESTCASE_PREFIX		= "testcase_prefix";
		private const string DEFAULT_SUITE_NAME		= "default_suite_name";
		private const string TEST_PROJECT_NAME		= "test_project_name";
		private const string TEST_PROJECT_DIR		= "test_project_dir";
		private const string SUITE_NAME				= "suite_name";

		public UnitTestSection(Group g): base(g)
		{
		}

		public string testcasePrefix
		{
			get { return this[TESTCASE_PREFIX]; }
		}

		public string defaultSuiteName
		{
			get { return this[DEFAULT_SUITE_NAME]; }
		}

		public string testProjectName
		{
			get { return this[TEST_PROJECT_NAME]; }
		}

		/// <summary>
		/// Test project folder; may also use $(TestProjectName)
		/// </summary>
		public string testProjectDir
		{
			get { return this[TEST_PROJECT_DIR]; }
		}

		public string suiteName
		{
			get { return this[SUITE_NAME]; }
		}
	}
}
