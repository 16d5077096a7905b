using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections;

using EnvDTE;

using Dalvelix;
using System.IO;
using Microsoft.Win32;
namespace UnitTestMonitor
{
	/// <summary>
	/// Add-in configuration 
	/// </summary>
	public class UTMConfiguration
	{

		const string GENERATE_NAMES_FOR_CLASSES = "GenerateNamesForClasses";
		const string GENERATE_NAMES_FOR_FUNCTIONS = "GenerateNamesForFunctions";
		const string EXECUTE_AFTER_BUILD = "ExecuteAfterRebuild";
		const string INTERACTIVE_MODE = "InteractiveMode";
		const string KEEP_IN_FILES = "KeepInFiles";

		//CPP_SETTINGS
		const string CPP_SETTINGS = "AnyUnit Language Settings";
		const string ADDITIONAL_TEMPL_DIRS = "AdditionalTemplateDirectories";

		/// <summary>
		/// Registered owner key name
		/// </summary>
		const string REGISTERED_OWNER = "RegisteredOwner";

		/// <summary>
		/// Registered organization name
		/// </summary>
		const string REGISTERED_ORG = "RegisteredOrganization";

		/// <summary>
		/// AddIn window pane name
		/// </summary>
		const string ADDIN_PANE_NAME = "AnyUnit";

		/// <summary>
		/// Build window pane name
		/// </summary>
		const string BUILD_PANE_NAME = "Build";

		// Nunit
		const string NUNIT_RUNNER = "Test Runner: NUnit";
		const string CPPUNIT_RUNNER = "Test Runner: CppUnit";

		//Path to NUnit console
		const string NUNIT_CONSOLE_PATH = "ExecutablePath";

		//NUnit additional arguments
		const string NUNIT_ARGS = "AdditionalCommandLineArguments";

		//CppUnit XML
		const string CPPUNIT_XML = "ExpectXMLIn";

		/// <summary>
		/// Combined solution
		/// </summary>
		private CurrentSolutionConfiguration m_solution_config = null;

		/// <summary>
		/// Studio environment
		/// </summary>
		private StudioEnvironment m_env = null;

		/// <summary>
		/// True if in test run mode
		/// </summary>
		private bool m_inTestRunMode = false;

		/// <summary>
		/// True if at least one test project is eligible in the solution
		/// </summary>
		private bool m_isValidSolution = false;


		/// <summary>
		/// Initialize addin configuration
		/// </summary>
		/// <param name="env">Studio environment</param>
		public UTMConfiguration(StudioEnvironment env)
		{
			m_env = env;
		}

		/// <summary>
		/// Load from file in same directory as 
		/// given solution only
		/// </summary>
		/// <param name="toLoad">Solution to load configuration for</param>
		public void loadSolutionConfiguration(Solution toLoad)
		{
			//Relevant solution
			string homePath = m_env.homeDir;
			// metainfo.xml must exist in the add-in home directory; Load throws if it is missing
			// or malformed.
			string metainfoPath = Path.Combine(homePath,"metainfo.xml");
			XmlDocument metadoc = new XmlDocument();
			metadoc.Load(metainfoPath);
			
			// Storage defaults to the solution's Globals and switches to a side file only when the
			// registry says to keep settings in files.
			object realStorage = toLoad.Globals;
			if (this.storeInFiles)
			{
				// With unsaved changes the side file may not match the solution, so the Globals
				// storage is kept and an error is traced.
				if (!toLoad.IsDirty)
				{
					// Should be loaded only after reload
					string name = Path.GetFileNameWithoutExtension(toLoad.FullName)+".utm";
					string dir = Path.GetDirectoryName(toLoad.FullName);
					realStorage = Path.Combine(dir,name);
				}
				else
				{
					Tracer.error("Attempt to load configuration with IsDirty on");
				}
			}
			IConfigurationStorage storage = StorageFactory.create(realStorage);
			m_solution_config = new CurrentSolutionConfiguration(new MetaInformation(metadoc),storage);
			m_solution_config.load();
		}

		/// <summary>
		/// Save configuration
		/// </summary>
		/// <param name="toSave">Solution to save configuration for</param>
		public void saveSolutionConfiguration(Solution toSave)
		{
			// Saving before any load does nothing, because no solution configuration exists yet.
			if (m_solution_config!=null)
			{
				m_solution_config.save();
			}
		}

		/// <summary>
		/// Gets the Studio environment
		/// </summary>
		public StudioEnvironment studioEnvironment
		{
			get
			{
				return m_env;
			}
		}

		/// <summary>
		/// True if in test run mode
		/// </summary>
		public bool inTestRunMode
		{
			get
			{
				return m_inTestRunMode;
			}
			set
			{
				m_inTestRunMode = value;
			}
		}

		/// <summary>
		/// Current solution configuration
		/// </summary>
		public CurrentSolutionConfiguration solutionConfiguration
		{
			get
			{
				return m_solution_config;
			}
			set
			{
				m_solution_config = value;
			}
		}


		/// <summary>
		/// Get AnyUnit settings from registry
		/// </summary>
		public bool getCppRegistrySetting(string name)
		{
			// Current-user settings take priority; the machine-wide key is read only when the user
			// key is missing.
			RegistryKey current = m_env.currentUserAddinKey;
			if (current==null)
				current = m_env.localMachineAddinKey;
			if (current!=null)
			{
				RegistryKey cppKey = current.OpenSubKey(CPP_SETTINGS);
				if (cppKey!=null)
				{
					object value = cppKey.GetValue(name);
					cppKey.Close();
					if (value!=null)
					{
						// Only a value whose text is exactly "1" counts as true; a missing key or
						// value, or any other text, gives false.
						return value.ToString()=="1";
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Registered owner
		/// </summary>
		public string registeredOwner
		{
			get
			{
				// Throws if the machine key or the value is missing, because nothing here checks
				// for null.
				return m_env.localMachineAddinKey.GetValue(REGISTERED_OWNER).ToString();
			}
		}

		/// <summary>
		/// Registered organization
		/// </summary>
		public string registeredOrganization
		{
			get
			{
				return m_env.localMachineAddinKey.GetValue(REGISTERED_ORG).ToString();
			}
		}

		/// <summary>
		/// True if project should be interactively created
		/// </summary>
		public bool interactiveProjectCreation
		{
			get
			{
				return getCppRegistrySetting(INTERACTIVE_MODE);
			}
		}

		/// <summary>
		/// True if to execute tests after effective build
		/// </summary>
		public bool executeAfterEachBuild
		{
			get
			{
				return getCppRegistrySetting(EXECUTE_AFTER_BUILD);
			}
		}

		/// <summary>
		/// Name TestCase after test class
		/// </summary>
		public bool testcaseFromClassname
		{
			get
			{
				return getCppRegistrySetting(GENERATE_NAMES_FOR_CLASSES);
			}
		}

		/// <summary>
		/// Generate testcase name after test function
		/// </summary>
		public bool testcaseFromFunctions
		{
			get
			{
				return getCppRegistrySetting(GENERATE_NAMES_FOR_FUNCTIONS);
			}
		}

		/// <summary>
		/// True if configuration is kept in files
		/// </summary>
		public bool storeInFiles
		{
			get
			{
				// Reading this also sets TestProjectHelper.keepInFiles, so the helper follows
				// whatever was read last.
				bool val = getCppRegistrySetting(KEEP_IN_FILES);
				TestProjectHelper.keepInFiles = val;
				return val;
			}
		}

		/// <summary>
		/// Get configuration for test runner
		/// </summary>
		/// <param name="runnerName">Test runner name</param>
		public string runnerConfig(string runnerName)
		{
			RegistryKey current = m_env.currentUserAddinKey;
			if (current==null)
				current = m_env.localMachineAddinKey;
			if (current!=null)
			{
				// Runner names must match these exact strings; an unknown name or a missing
				// registry key returns null.
				if (runnerName == "NUnit 2.2.0")
				{
					RegistryKey nunit = current.OpenSubKey(NUNIT_RUNNER);
					if (nunit!=null)
					{
						string nunitconsole = nunit.GetValue(NUNIT_CONSOLE_PATH) as string;
						string nunitargs = nunit.GetValue(NUNIT_ARGS) as string;
						nunit.Close();
						// Missing NUnit values become empty attributes, so the returned XML always
						// has both elements.
						if (nunitconsole==null) 
							nunitconsole="";
						if (nunitargs==null) 
							nunitargs="";
						// Values are escaped, so a quote, ampersand or angle bracket in a path or
						// argument keeps the XML valid.
						string response = "<configuration name=\""+runnerName+"\">";
						response+="<nunit_console value=\""+System.Security.SecurityElement.Escape(nunitconsole)+"\"/>";
						response+="<nunit_args value=\""+System.Security.SecurityElement.Escape(nunitargs)+"\"/>";
						response+="</configuration>";
						return response;
					}
				}
				if (runnerName == "CppUnit.1.10.2")
				{
					RegistryKey cppunit = current.OpenSubKey(CPPUNIT_RUNNER);
					if (cppunit!=null)
					{
						string cppunitxml = cppunit.GetValue(CPPUNIT_XML) as string;
						cppunit.Close();
						// Unlike the NUnit case, a missing value is not replaced, and null
						// concatenates as an empty string.
						string response = "<configuration name=\""+runnerName+"\">";
						response+="<cppunit_xml value=\""+System.Security.SecurityElement.Escape(cppunitxml)+"\"/>";
						response+="</configuration>";
						return response;
					}
				}

			}
			return null;
		}

		/// <summary>
		/// Local CPP layouts
		/// </summary>
		public string[] localLayouts
		{
			get
			{
				RegistryKey current = m_env.currentUserAddinKey;
				if (current==null)
					current = m_env.localMachineAddinKey;
				if (current!=null)
				{
					RegistryKey cppKey = current.OpenSubKey(CPP_SETTINGS);
					if (cppKey!=null)
					{
						RegistryKey settingsKey = cppKey;
						cppKey = cppKey.OpenSubKey(ADDITIONAL_TEMPL_DIRS);
						settingsKey.Close();
						if (cppKey!=null)
						{
							// Every value under the key is taken as one directory, whatever its
							// name; the order follows the registry enumeration.
							string[] valueNames = cppKey.GetValueNames();
							ArrayList dirList = new ArrayList();
							foreach(string valueName in valueNames)
								dirList.Add(cppKey.GetValue(valueName).ToString());
							cppKey.Close();
							return dirList.ToArray(typeof(string)) as string[];
						}
					}	
				}
				// Returns null, not an empty array, when the settings or the template-directory
				// key is missing.
				return null;
			}
		}

		/// <summary>
		/// Deduce test project name
		/// </summary>
		public string deduceTestProjectName(Project prj)
		{
			VsMacroHelper.Context ctx = new VsMacroHelper.Context(m_env.appObject.Solution,prj);
			return VsMacroHelper.expand(ctx,solutionConfiguration.unitTestSection.testProjectName);
		}


		/// <summary>
		/// Deduce test project path
		/// </summary>
		public string deduceTestProjectPath(Project prj,string testProjectName)
		{
			SortedList xKeys = new SortedList();
			// TestProjectName is given as an extra macro key so the directory template can refer
			// to the chosen project name.
			xKeys["TestProjectName"] = testProjectName;
			VsMacroHelper.Context ctx = new VsMacroHelper.Context(m_env.appObject.Solution,prj,xKeys);
			return VsMacroHelper.expand(ctx,solutionConfiguration.unitTestSection.testProjectDir);
		}

		/// <summary>
		/// Deduce test case name 
		/// </summary>
		public string deduceTestCaseName(Project prj,string fromString)
		{
			VsMacroHelper.Context ctx = new VsMacroHelper.Context(m_env.appObject.Solution,prj);
			// Only the part taken from code is normalized; the expanded prefix is added unchanged.
			normalizeTestCaseName(ref fromString);
			return VsMacroHelper.expand(ctx,solutionConfiguration.unitTestSection.testcasePrefix)+fromString;
		}

		/// <summary>
		/// Deduce suite name for JUnit only
		/// </summary>
		public string deduceSuiteName(Project prj,string testProjectName)
		{
            SortedList xKeys = new SortedList();
            xKeys["TestProjectName"] = testProjectName;
            VsMacroHelper.Context ctx = new VsMacroHelper.Context(m_env.appObject.Solution,prj,xKeys);
			return VsMacroHelper.expand(ctx,solutionConfiguration.unitTestSection.suiteName);
		}

		/// <summary>
		/// Convert testcase name to valid syntax
		/// </summary>
		/// <param name="testCaseName">Testcase name</param>
		public void normalizeTestCaseName(ref string testCaseName)
		{
			// Order matters: "->" must be replaced before "-" and ">", or it would become
			// "_minus_more". Example: "operator->" becomes "operator_arrow".
			testCaseName = testCaseName.Trim();
			testCaseName = testCaseName.Replace("::","_");
			testCaseName = testCaseName.Replace("->","_arrow");
			testCaseName = testCaseName.Replace("*","_star");
			testCaseName = testCaseName.Replace("/","_slash");
			testCaseName = testCaseName.Replace("%","_percent");
			testCaseName = testCaseName.Replace("^","_xor");
			testCaseName = testCaseName.Replace("&","_and");
			testCaseName = testCaseName.Replace("|","_or");
			testCaseName = testCaseName.Replace("~","_tilda");
			// "^" is already replaced a few lines up, so this replacement never finds anything.
			testCaseName = testCaseName.Replace("^","_");
			testCaseName = testCaseName.Replace("<","_less");
			testCaseName = testCaseName.Replace(">","_more");
			testCaseName = testCaseName.Replace("+","_plus");
			testCaseName = testCaseName.Replace("-","_minus");
			testCaseName = testCaseName.Replace("=","_equals");
			testCaseName = testCaseName.Replace("!","_not");
			// "(" and ")" on their own are kept; only the pair "()" is replaced.
			testCaseName = testCaseName.Replace("()","_parens");
			testCaseName = testCaseName.Replace("[]","_array");
		}


		/// <summary>
		/// Check solution validity
		/// </summary>
		/// <returns>True if at least one test project is eligible in the solution</returns>
		public bool checkSolutionValidity()
		{
			// The cached flag is reset first, so a solution with no eligible project ends as
			// false.
			m_isValidSolution = false;			
			foreach(Project prj in m_env.appObject.Solution)
			{
				if (TestProjectHelper.isEligible(prj))
				{
					m_isValidSolution = true;
					break;
				}
			}
			return m_isValidSolution;
		}

		/// <summary>
		/// True if at least one test project is eligible in the solution
		/// </summary>
		public bool isValidSolution
		{
			get
			{
				return m_isValidSolution;
			}
			set
			{
				m_isValidSolution = value;
			}
		}

		/// <summary>
		/// AddIn pane name
		/// </summary>
		public string addinPaneName
		{
			get
			{
				return ADDIN_PANE_NAME;
			}
		}

		/// <summary>
		/// Build pane name
		/// </summary>
		public string buildPaneName
		{
			get
			{
				return BUILD_PANE_NAME;
			}
		}


	}
}
