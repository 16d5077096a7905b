using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Configuration of the currently opened solution
	/// </summary>
	public class CurrentSolutionConfiguration
	{
		/// <summary>
		/// Add-in configuration
		/// </summary>
		private AddinConfiguration m_conf = null;

		/// <summary>
		/// Storage the configuration is kept in
		/// </summary>
		private IConfigurationStorage m_storage = null;

		/// <summary>
		/// Initialize solution configuration
		/// </summary>
		/// <param name="info">Meta information</param>
		/// <param name="storage">Configuration storage</param>
		public CurrentSolutionConfiguration(MetaInformation info, IConfigurationStorage storage)
		{
			// All sections read and write groups inside this one "utm" configuration, so load,
			// save and clear act on every section together.
			m_conf = new AddinConfiguration("utm",info);
			m_storage = storage;
		}

		/// <summary>
		/// Save configuration into storage
		/// </summary>
		public void save()
		{
			m_storage.save(m_conf);
		}

		/// <summary>
		/// Load configuration from storage
		/// </summary>
		public void load()
		{
			m_storage.load(m_conf);
		}

		/// <summary>
		/// Clear configuration in storage
		/// </summary>
		public void clear()
		{
			m_storage.clear(m_conf);
		}

		/// <summary>
		/// Add-in configuration
		/// </summary>
		public AddinConfiguration addinConf
		{
			get
			{
				return m_conf;
			}
		}

		/// <summary>
		/// True if add-in is enabled for the solution
		/// </summary>
		public bool isEnabled
		{
			get
			{
				// Each call wraps the "general" group anew, so reads and writes go straight to the
				// shared configuration with no caching.
				Section general = new Section(m_conf.main.group("general"));
				return general.getBool("enable");
			}
			set
			{
				Section general = new Section(m_conf.main.group("general"));
				general.setBool("enable",value);
			}
		}

		/// <summary>
		/// Layout section
		/// </summary>
		public LayoutSection layoutSection
		{
			get
			{
				return new LayoutSection(m_conf.main.group("layouts"));
			}
		}

		/// <summary>
		/// C++ project section
		/// </summary>
		public CppProjectSection cppProjectSection
		{
			get
			{
				return new CppProjectSection(m_conf.main.group("project"));
			}
		}

		/// <summary>
		/// C# project section
		/// </summary>
		public CSharpProjectSection csharpProjectSection
		{
			get
			{
				return new CSharpProjectSection(m_conf.main.group("csproject"));
			}
		}

		/// <summary>
		/// Test sets section
		/// </summary>
		public TestSetsSection testSets
		{
			get
			{
				return new TestSetsSection(m_conf.main.group("test_sets"));
			}
		}

		/// <summary>
		/// Project section matching given project kind
		/// </summary>
		/// <param name="pKind">Project kind</param>
		/// <returns>Project section or null</returns>
		public Section projectSection(string pKind)
		{
			//C# project
			if (pKind == VSLangProj.PrjKind.prjKindCSharpProject)
				return new CSharpProjectSection(m_conf.main.group("csproject"));
			//C++ project
			if (pKind == VsProjectHelper.CPP_PROJECT_KIND)
				return new CppProjectSection(m_conf.main.group("project"));
			//VB project
			if (pKind == VSLangProj.PrjKind.prjKindVBProject)
				return new VBProjectSection(m_conf.main.group("vbproject"));
			return null;
		}

		/// <summary>
		/// Unit test project section
		/// </summary>
		public UnitTestSection unitTestSection
		{
			get
			{
				return new UnitTestSection(m_conf.main.group("unit_test_project"));
			}
		}

		/// <summary>
		/// Get test set state
		/// </summary>
		/// <param name="testSet">Test set</param>
		/// <returns>Always true</returns>
		public bool testSetState(TestSet testSet)
		{
			return true;
		}

		/// <summary>
		/// Set test set state
		/// </summary>
		/// <param name="testSet">Test set</param>
		/// <param name="state">New state</param>
		public void testSetState(TestSet testSet, bool state)
		{
		}

		/// <summary>
		/// Configuration storage
		/// </summary>
		public IConfigurationStorage storage
		{
			get
			{
				return m_storage;
			}
		}
	}
}
