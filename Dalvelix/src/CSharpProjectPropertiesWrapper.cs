/*
 * Exposes C# project settings in two directions. CSharpProjectPropertiesWrapper implements
 * VSLangProj.ProjectProperties by forwarding most getters and setters to an EnvDTE Properties
 * collection, looked up by a string key. A few members answer null without touching that
 * collection. CSharpProjectSection reads a configuration Group: its "common_properties" subgroup
 * becomes a CommonSettings, and every other subgroup becomes a PlatformSection, stored in a sorted
 * list under the subgroup's name. The nested section classes read raw strings through the Section
 * indexer or getBool. Where a VSLangProj enumeration is expected, they turn exact text labels into
 * enum values and fall back to a fixed default.
 */
using EnvDTE;
using System;
using VSLangProj;

namespace Dalvelix
{
	/// <summary>
	/// A fake wrapper for the real VS properties.
	/// To be exact, this one is for C# projects.
	/// </summary>
	public class CSharpProjectPropertiesWrapper : VSLangProj.ProjectProperties
	{
		/// <summary>
		/// The single backing store for every forwarding member. The wrapper keeps no values of its
		/// own, so each get and set goes to this collection at the moment it is called.
		/// </summary>
		private Properties m_properties = null;

		/// <summary>
		/// The argument is stored without a null check. With a null collection, every forwarding
		/// accessor throws NullReferenceException when used, while the members that return null
		/// constants keep working.
		/// </summary>
		public CSharpProjectPropertiesWrapper(Properties prop)
		{
			m_properties = prop;
		}

		#region Unimplemented things
		/// <summary>
		/// Ignores the requested extender name and returns null for any input.
		/// </summary>
		public object get_Extender(string e)
		{
			return null;
		}
		public object Extender
		{
			get
			{
				return null;
			}
		}
		public string __id
		{
			get
			{
				return null;
			}
		}
		public object __project
		{
			get
			{
				return null;
			}
		}
		#endregion
		#region Implemented things
		public string StartupObject
		{
			get
			{
				// String getters use "as string", so a Value that is null or not a string yields
				// null instead of throwing. The key passed here is "StartUpObject", capitalised
				// differently from the property name.
				return m_properties.Item("StartUpObject").Value as string;
			}
			set
			{
				m_properties.Item("StartUpObject").Value = value;
			}
		}
		public prjOutputType OutputType
		{
			get
			{
				// Enum and bool getters unbox directly. A null Value throws
				// NullReferenceException, and a boxed value of another type throws
				// InvalidCastException; neither case falls back to a default.
				return (prjOutputType)m_properties.Item("OutputType").Value;
			}
			set
			{
				m_properties.Item("OutputType").Value = value;
			}
		}
		public string RootNamespace
		{
			get
			{
				return m_properties.Item("RootNamespace").Value as string;
			}
			set
			{
				m_properties.Item("RootNamespace").Value = value;
			}
		}
		public string AssemblyName
		{
			get
			{
				return m_properties.Item("AssemblyName").Value as string;
			}
			set
			{
				m_properties.Item("AssemblyName").Value = value;
			}
		}
		public string AssemblyOriginatorKeyFile
		{
			get
			{
				return m_properties.Item("AssemblyOriginatorKeyFile").Value as string;
			}
			set
			{
				m_properties.Item("AssemblyOriginatorKeyFile").Value = value;
			}
		}
		public string AssemblyKeyContainerName
		{
			get
			{
				return m_properties.Item("AssemblyKeyContainerName").Value as string;
			}
			set
			{
				m_properties.Item("AssemblyKeyContainerName").Value = value;
			}
		}
		public prjOriginatorKeyMode AssemblyOriginatorKeyMode
		{
			get
			{
				return (prjOriginatorKeyMode)m_properties.Item("AssemblyOriginatorKeyMode").Value;
			}
			set
			{
				m_properties.Item("AssemblyOriginatorKeyMode").Value = value;
			}
		}
		public bool DelaySign
		{
			get
			{
				// Same unboxing rule as the enum getters: Value must be a boxed bool, or the cast
				// throws.
				return (bool)m_properties.Item("DelaySign").Value;
			}
			set
			{
				m_properties.Item("DelaySign").Value = value;
			}
		}
		public string WebServer
		{
			get
			{
				return m_properties.Item("WebServer").Value as string;
			}
			set
			{
				m_properties.Item("WebServer").Value = value;
			}
		}
		public string WebServerVersion
		{
			get
			{
				return m_properties.Item("WebServerVersion").Value as string;
			}
			set
			{
				m_properties.Item("WebServerVersion").Value = value;
			}
		}
		public string ServerExtensionsVersion
		{
			get
			{
				return m_properties.Item("ServerExtensionsVersion").Value as string;
			}
			set
			{
				m_properties.Item("ServerExtensionsVersion").Value = value;
			}
		}
		public bool LinkRepair
		{
			get
			{
				return (bool)m_properties.Item("LinkRepair").Value;
			}
			set
			{
				m_properties.Item("LinkRepair").Value = value;
			}
		}
		public string OfflineURL
		{
			get
			{
				return m_properties.Item("OfflineURL").Value as string;
			}
			set
			{
				m_properties.Item("OfflineURL").Value = value;
			}
		}
		public string FileSharePath
		{
			get
			{
				return m_properties.Item("FileSharePath").Value as string;
			}
			set
			{
				m_properties.Item("FileSharePath").Value = value;
			}
		}
		public string ActiveFileSharePath
		{
			get
			{
				return m_properties.Item("ActiveFileSharePath").Value as string;
			}
			set
			{
				m_properties.Item("ActiveFileSharePath").Value = value;
			}
		}
		public prjWebAccessMethod WebAccessMethod
		{
			get
			{
				return (prjWebAccessMethod)m_properties.Item("WebAccessMethod").Value;
			}
			set
			{
				m_properties.Item("WebAccessMethod").Value = value;
			}
		}
		public prjWebAccessMethod ActiveWebAccessMethod
		{
			get
			{
				return (prjWebAccessMethod)m_properties.Item("ActiveWebAccessMethod").Value;
			}
			set
			{
				m_properties.Item("ActiveWebAccessMethod").Value = value;
			}
		}
		public prjScriptLanguage DefaultClientScript
		{
			get
			{
				return (prjScriptLanguage)m_properties.Item("DefaultClientScript").Value;
			}
			set
			{
				m_properties.Item("DefaultClientScript").Value = value;
			}
		}
		public prjTargetSchema DefaultTargetSchema
		{
			get
			{
				return (prjTargetSchema)m_properties.Item("DefaultTargetSchema").Value;
			}
			set
			{
				m_properties.Item("DefaultTargetSchema").Value = value;
			}
		}
		public prjHTMLPageLayout DefaultHTMLPageLayout
		{
			get
			{
				return (prjHTMLPageLayout)m_properties.Item("DefaultHTMLPageLayout").Value;
			}
			set
			{
				m_properties.Item("DefaultHTMLPageLayout").Value = value;
			}
		}
		public string FileName
		{
			get
			{
				return m_properties.Item("FileName").Value as string;
			}
			set
			{
				m_properties.Item("FileName").Value = value;
			}
		}
		public string FullPath
		{
			get
			{
				return m_properties.Item("FullPath").Value as string;
			}
			set
			{
				m_properties.Item("FullPath").Value = value;
			}
		}
		public string LocalPath
		{
			get
			{
				return m_properties.Item("LocalPath").Value as string;
			}
			set
			{
				m_properties.Item("LocalPath").Value = value;
			}
		}
		public string URL
		{
			get
			{
				return m_properties.Item("URL").Value as string;
			}
			set
			{
				m_properties.Item("URL").Value = value;
			}
		}
		/// <summary>
		/// Read-only here and always null; nothing is looked up in the Properties collection.
		/// </summary>
		public ProjectConfigurationProperties ActiveConfigurationSettings
		{
			get
			{
				return null;
			}
		}
		public object ExtenderNames
		{
			get
			{
				return null;
			}
		}
		public string ExtenderCATID
		{
			get
			{
				return null;
			}
		}
		public string ApplicationIcon
		{
			get
			{
				return m_properties.Item("ApplicationIcon").Value as string;
			}
			set
			{
				m_properties.Item("ApplicationIcon").Value = value;
			}
		}
		public prjOptionStrict OptionStrict
		{
			get
			{
				return (prjOptionStrict)m_properties.Item("OptionStrict").Value;
			}
			set
			{
				m_properties.Item("OptionStrict").Value = value;
			}
		}
		public string ReferencePath
		{
			get
			{
				return m_properties.Item("ReferencePath").Value as string;
			}
			set
			{
				m_properties.Item("ReferencePath").Value = value;
			}
		}
		public string OutputFileName
		{
			get
			{
				return m_properties.Item("OutputFileName").Value as string;
			}
			set
			{
				m_properties.Item("OutputFileName").Value = value;
			}
		}
		/// <summary>
		/// Returns null without consulting the collection, unlike FullPath and LocalPath, which
		/// forward.
		/// </summary>
		public string AbsoluteProjectDirectory
		{
			get
			{
				return null;
			}
		}
		public prjOptionExplicit OptionExplicit
		{
			get
			{
				return (prjOptionExplicit)m_properties.Item("OptionExplicit").Value;
			}
			set
			{
				m_properties.Item("OptionExplicit").Value = value;
			}
		}
		public prjCompare OptionCompare
		{
			get
			{
				return (prjCompare)m_properties.Item("OptionCompare").Value;
			}
			set
			{
				m_properties.Item("OptionCompare").Value = value;
			}
		}
		public prjProjectType ProjectType
		{
			get
			{
				return (prjProjectType)m_properties.Item("ProjectType").Value;
			}
			set
			{
				m_properties.Item("ProjectType").Value = value;
			}
		}
		public string DefaultNamespace
		{
			get
			{
				return m_properties.Item("DefaultNamespace").Value as string;
			}
			set
			{
				m_properties.Item("DefaultNamespace").Value = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Metadata section of the C# project file.
	/// </summary>
	public class CSharpProjectSection : Dalvelix.Section
	{
		/// <summary>
		/// Subgroup name that marks the shared settings. Every other subgroup name found under the
		/// project group is treated as a platform name.
		/// </summary>
		private const string COMMON_PROPERTIES = "common_properties";

		public CSharpProjectSection(Group g)
			: base(g)
		{
			// The common subgroup is wrapped first. The loop then skips that name, so only the
			// remaining subgroups become platforms.
			m_common = new CommonSettings(g.group(COMMON_PROPERTIES));
			string[] sections = g.groups;
			foreach (string sec in sections)
			{
				if (sec != COMMON_PROPERTIES)
				{
					// Each platform is keyed by its subgroup name from g.groups. SortedList.Add
					// throws ArgumentException if the same key appears twice.
					m_platforms.Add(sec, new PlatformSection(g.group(sec)));
				}
			}
		}

		/// <summary>
		/// Field initializers run before the base constructor and the constructor body, so this
		/// list already exists when the loop above adds to it, even though it is declared further
		/// down.
		/// </summary>
		private System.Collections.SortedList m_platforms = new System.Collections.SortedList();
		private CommonSettings m_common = null;

		public CommonSettings common
		{
			get
			{
				return m_common;
			}
		}

		public PlatformSection platform(string platformName)
		{
			// The SortedList indexer yields null for an unknown name, so callers get null rather
			// than an exception for a missing platform. A null name throws ArgumentNullException.
			return m_platforms[platformName] as PlatformSection;
		}

		public void add(PlatformSection pSection)
		{
			// Keyed by PlatformSection.name, which comes from the platform's group name. Adding a
			// name that already exists throws ArgumentException, so check exists() first.
			m_platforms.Add(pSection.name, pSection);
		}

		public bool exists(string pName)
		{
			// Exact key lookup against the names added by the constructor or by add().
			return m_platforms.ContainsKey(pName);
		}

		/// <summary>
		/// Common setting for C# projects.
		/// </summary>
		public class CommonSettings : Dalvelix.Section
		{
			public CommonSettings(Group g)
				: base(g)
			{
			}

			private const string ASSEMBLY_NAME = "assembly_name";
			private const string OUTPUT_TYPE = "output_type";
			private const string DEFAULT_NAMESPACE = "default_namespace";
			private const string STARTUP_OBJECT = "startup_object";
			private const string WRAPPER_KEY_FILE = "wrapper_key_file";
			private const string WRAPPER_KEY_NAME = "wrapper_key_name";
			private const string PAGE_LAYOUT = "page_layout";
			private const string TARGET_SCHEMA = "target_schema";
			private const string CLIENT_SCRIPT_LANG = "client_script_language";
			private const string PRE_BUILD_EVENT = "pre_build_event";
			private const string POST_BUILD_EVENT = "post_build_event";
			private const string RUN_POST_BUILD_EVENT = "run_post_build_event";
			private const string REFERENCES = "references";

			public string assemblyName
			{
				get
				{
					return this[ASSEMBLY_NAME];
				}
			}

			public VSLangProj.prjOutputType outputType
			{
				get
				{
					// Exe is the default. Only the exact, case-sensitive labels
					// "WindowsApplication" and "ClassLibrary" change it. For example,
					// "classlibrary" or a missing value both yield prjOutputTypeExe.
					VSLangProj.prjOutputType res = VSLangProj.prjOutputType.prjOutputTypeExe;
					string value = this[OUTPUT_TYPE];
					if (value == "WindowsApplication")
					{
						res = VSLangProj.prjOutputType.prjOutputTypeWinExe;
					}
					else if (value == "ClassLibrary")
					{
						res = VSLangProj.prjOutputType.prjOutputTypeLibrary;
					}

					return res;
				}
			}

			public string defaultNamespace
			{
				get
				{
					return this[DEFAULT_NAMESPACE];
				}
			}

			public string startupObject
			{
				get
				{
					return this[STARTUP_OBJECT];
				}
			}

			public string wrapperKeyFile
			{
				get
				{
					return this[WRAPPER_KEY_FILE];
				}
			}

			public string wrapperKeyName
			{
				get
				{
					return this[WRAPPER_KEY_NAME];
				}
			}

			public VSLangProj.prjHTMLPageLayout pageLayout
			{
				get
				{
					// Grid is the default, and only the exact text "Flow" selects flow layout.
					VSLangProj.prjHTMLPageLayout res = VSLangProj.prjHTMLPageLayout.prjHTMLPageLayoutGrid;
					string value = this[PAGE_LAYOUT];
					if (value == "Flow")
					{
						res = VSLangProj.prjHTMLPageLayout.prjHTMLPageLayoutFlow;
					}
					return res;
				}
			}

			public VSLangProj.prjTargetSchema targetSchema
			{
				get
				{
					// IE50 is the default. Only the two exact labels below select the older
					// schemas; for example, "NetscapeNavigator4.0" gives prjTargetSchemaNav40.
					VSLangProj.prjTargetSchema res = VSLangProj.prjTargetSchema.prjTargetSchemaIE50;
					string value = this[TARGET_SCHEMA];
					if (value == "InternetExplorer3.02andNetscapeNavigator3.0")
					{
						res = VSLangProj.prjTargetSchema.prjTargetSchemaIE32Nav30;
					}
					else if (value == "NetscapeNavigator4.0")
					{
						res = VSLangProj.prjTargetSchema.prjTargetSchemaNav40;
					}
					return res;
				}
			}

			public VSLangProj.prjScriptLanguage clientScriptLang
			{
				get
				{
					// JScript is the default, and only the exact text "VBScript" switches the
					// language.
					VSLangProj.prjScriptLanguage res = VSLangProj.prjScriptLanguage.prjScriptLanguageJScript;
					string value = this[CLIENT_SCRIPT_LANG];
					if (value == "VBScript")
					{
						res = VSLangProj.prjScriptLanguage.prjScriptLanguageVBScript;
					}
					return res;
				}
			}

			public string preBuildEvent
			{
				get
				{
					return this[PRE_BUILD_EVENT];
				}
			}

			public string postBuildEvent
			{
				get
				{
					return this[POST_BUILD_EVENT];
				}
			}

			public string runPostBuildEvent
			{
				get
				{
					return this[RUN_POST_BUILD_EVENT];
				}
			}

			public string[] references
			{
				get
				{
					// The raw value is split on ';' with empty entries kept. For example,
					// "System;System.Xml;" gives three items, the last one empty, and an empty
					// value gives a one-element array holding "".
					return this[REFERENCES].Split(';');
				}
			}
		}

		/// <summary>
		/// Platform-specific sections for C# projects
		/// </summary>
		public class PlatformSection : Dalvelix.Section
		{
			public PlatformSection(Group g)
				: base(g)
			{
				// The group's own name becomes the platform name, which CSharpProjectSection.add
				// uses as the sorted-list key.
				m_name = g.name;
				// All three subsections are built eagerly from the fixed subgroup names "build",
				// "debugging" and "advanced" when the platform is constructed.
				m_build_section = new BuildSection(g.group("build"));
				m_debugging = new Debugging(g.group("debugging"));
				m_advanced = new Advanced(g.group("advanced"));
			}

			private string m_name;

			public string name
			{
				get
				{
					return m_name;
				}
			}

			private BuildSection m_build_section = null;

			private Debugging m_debugging = null;

			private Advanced m_advanced = null;

			public BuildSection build
			{
				get
				{
					return m_build_section;
				}
			}

			public Debugging debugging
			{
				get
				{
					return m_debugging;
				}
			}

			public Advanced advanced
			{
				get
				{
					return m_advanced;
				}
			}

			/// <summary>
			/// Build section for C# projects
			/// </summary>
			public class BuildSection : Dalvelix.Section
			{
				public BuildSection(Group g)
					: base(g)
				{
				}

				private const string CONDITIONAL_COMPILATION_CONSTANTS = "conditional_compilation_constants";
				private const string OPTIMIZE_CODE = "optimize_code";
				private const string CHECK_FOR_OVERFLOW = "check_for_overflow";
				private const string ALLOW_UNSAFE_CODE_BLOCKS = "allow_unsafe_code_blocks";
				private const string WARNING_LEVEL = "warning_level";
				private const string WARNINGS_AS_ERRORS = "warnings_as_errors";
				private const string SUPPRESS_SPECIFIC_WARNINGS = "suppress_specific_warnings";
				private const string OUTPUT_PATH = "output_path";
				private const string XML_DOC_FILE = "xml_doc_file";
				private const string GENERATE_DEBUG_INFO = "generate_debug_info";

				/// <summary>
				/// Returned as the raw stored string, with no splitting or parsing.
				/// </summary>
				public string conditionalCompilationConstants
				{
					get
					{
						return this[CONDITIONAL_COMPILATION_CONSTANTS];
					}
				}

				public bool optimizeCode
				{
					get
					{
						// The boolean build flags all go through Section.getBool with their own
						// key, so they share whatever text-to-bool rule that method applies.
						return this.getBool(OPTIMIZE_CODE);
					}
				}

				public bool checkForOverflow
				{
					get
					{
						return this.getBool(CHECK_FOR_OVERFLOW);
					}
				}

				public bool allowUnsafeCodeBlocks
				{
					get
					{
						return this.getBool(ALLOW_UNSAFE_CODE_BLOCKS);
					}
				}

				public VSLangProj.prjWarningLevel warningLevel
				{
					get
					{
						// Level 4 is the default. The four separate ifs compare against distinct
						// labels, so at most one can match. For example, "WarningLevel2" gives
						// level 2, while "WarningLevel4" or any unknown text stays at 4.
						VSLangProj.prjWarningLevel level = VSLangProj.prjWarningLevel.prjWarningLevel4;
						string value = this[WARNING_LEVEL];
						if (value == "WarningLevel0")
						{
							level = VSLangProj.prjWarningLevel.prjWarningLevel0;
						}
						if (value == "WarningLevel1")
						{
							level = VSLangProj.prjWarningLevel.prjWarningLevel1;
						}
						if (value == "WarningLevel2")
						{
							level = VSLangProj.prjWarningLevel.prjWarningLevel2;
						}
						if (value == "WarningLevel3")
						{
							level = VSLangProj.prjWarningLevel.prjWarningLevel3;
						}
						return level;
					}
				}

				public bool warningsAsErrors
				{
					get
					{
						return this.getBool(WARNINGS_AS_ERRORS);
					}
				}

				/// <summary>
				/// Passed through as the raw string, with no splitting into separate warning
				/// numbers.
				/// </summary>
				public string suppressSpecificWarnings
				{
					get
					{
						return this[SUPPRESS_SPECIFIC_WARNINGS];
					}
				}

				public string outputPath
				{
					get
					{
						return this[OUTPUT_PATH];
					}
				}

				public string xmlDocFile
				{
					get
					{
						return this[XML_DOC_FILE];
					}
				}

				public bool generateDebugInfo
				{
					get
					{
						return this.getBool(GENERATE_DEBUG_INFO);
					}
				}
			}

			/// <summary>
			/// Debugging section for C# projects
			/// </summary>
			public class Debugging : Dalvelix.Section
			{
				public Debugging(Group g)
					: base(g)
				{
				}

				private const string ENABLE_ASP_DEBUGGING = "enable_asp_debugging";
				private const string ENABLE_ASP_NET_DEBUGGING = "enable_asp_net_debugging";
				private const string ENABLE_UNMANAGED_DEBUGGING = "enable_unmanaged_debugging";
				private const string ENABLE_SQL_DEBUGGING = "enable_sql_debugging";
				private const string DEBUG_MODE = "debug_mode";
				private const string START_APPLICATION = "start_application";
				private const string START_URL = "start_url";
				private const string START_PAGE = "start_page";
				private const string COMMAND_LINE_ARGS = "command_line_args";
				private const string WORKING_DIRECTORY = "working_directory";
				private const string ALWAYS_USE_IE = "always_use_ie";
				private const string ENABLE_REMOTE_DEBUGGING = "enable_remote_debugging";
				private const string REMOTE_DEBUG_MACHINE = "remote_debug_machine";

				public bool enableAspDebugging
				{
					get
					{
						return this.getBool(ENABLE_ASP_DEBUGGING);
					}
				}

				public bool enableAspNetDebugging
				{
					get
					{
						return this.getBool(ENABLE_ASP_NET_DEBUGGING);
					}
				}

				public bool enableUnmanagedDebugging
				{
					get
					{
						return this.getBool(ENABLE_UNMANAGED_DEBUGGING);
					}
				}

				public bool enableSqlDebugging
				{
					get
					{
						return this.getBool(ENABLE_SQL_DEBUGGING);
					}
				}

				public VSLangProj.prjStartAction debugMode
				{
					get
					{
						// "Program", "URL" and "WaitToAttachToAnExternalProcess" map to Program,
						// URL and None. Anything else, including a missing value, falls through to
						// prjStartActionProject.
						string value = this[DEBUG_MODE];
						if (value == "Program")
						{
							return VSLangProj.prjStartAction.prjStartActionProgram;
						}
						else if (value == "URL")
						{
							return VSLangProj.prjStartAction.prjStartActionURL;
						}
						else if (value == "WaitToAttachToAnExternalProcess")
						{
							return VSLangProj.prjStartAction.prjStartActionNone;
						}
						else
						{
							return VSLangProj.prjStartAction.prjStartActionProject;
						}
					}
				}

				public string startApplication
				{
					get
					{
						// Debugging strings are returned exactly as stored; paths and arguments
						// are not validated or expanded.
						return this[START_APPLICATION];
					}
				}

				public string startPage
				{
					get
					{
						return this[START_PAGE];
					}
				}

				public string commandLineArgs
				{
					get
					{
						return this[COMMAND_LINE_ARGS];
					}
				}

				public string workingDir
				{
					get
					{
						return this[WORKING_DIRECTORY];
					}
				}

				public bool enableRemoteDebugging
				{
					get
					{
						return this.getBool(ENABLE_REMOTE_DEBUGGING);
					}
				}

				public string remoteDebugMachine
				{
					get
					{
						return this[REMOTE_DEBUG_MACHINE];
					}
				}
			}

			/// <summary>
			/// Advanced section for C# projects
			/// </summary>
			public class Advanced : Dalvelix.Section
			{
				public Advanced(Group g)
					: base(g)
				{
				}

				private const string INCREMENTAL_BUILD = "incremental_build";
				private const string BASE_ADDRESS = "base_address";
				private const string FILE_ALIGNMENT = "file_alignment";
				/// <summary>
				/// The key text "do_not_use_mscorlib" backs the notStdLib property below.
				/// </summary>
				private const string NO_STD_LIB = "do_not_use_mscorlib";

				public bool incrementalBuild
				{
					get
					{
						return this.getBool(INCREMENTAL_BUILD);
					}
				}

				public uint baseAddress
				{
					get
					{
						// UInt32.Parse accepts only plain decimal digits under the current
						// culture. For example, "285212672" gives 0x11000000, while "0x11000000"
						// or empty text throws FormatException and values above 4294967295 throw
						// OverflowException.
						return UInt32.Parse(this[BASE_ADDRESS]);
					}
				}

				public uint fileAlignment
				{
					get
					{
						// Parsed the same way as baseAddress, so it must be decimal text, such as
						// "4096". Hex or empty text throws instead of defaulting.
						return UInt32.Parse(this[FILE_ALIGNMENT]);
					}
				}

				public bool notStdLib
				{
					get
					{
						return this.getBool(NO_STD_LIB);
					}
				}
			}
		}
	}
}
