/*
 * Classifies automation projects by comparing their Kind string, converts them to the C++ engine
 * object or the VSProject object, and reads configurations, tools, debug settings and globals from
 * them. The nested Cpp class works on VC project engine objects. It finds configurations by name
 * and returns the first tool of a given type. The top-level workingDir, command and commandArgs
 * methods branch on the project kind. C++ projects go through Cpp.activeConfiguration to the debug
 * settings, while C# and VB go through activeConfiguration and configurationProperty, using the
 * property names in CSharp. getAllProjectFiles recurses through the project items, saving modified
 * open documents and keeping only code files.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using EnvDTE;
using VCP = Microsoft.VisualStudio.VCProjectEngine;
using VSLangProj; 

namespace Dalvelix
{
	/// <summary>
	/// Holds no instance state; every member is either static or a nested class, so callers use it
	/// without creating an instance.
	/// </summary>
	public class VsProjectHelper
	{
		/// <summary>
		/// Takes the engine objects that toCppProject yields, rather than the automation Project,
		/// apart from the one overload that converts first.
		/// </summary>
		public class Cpp
		{
			/// <summary>
			/// Maps the VC project back to its automation Project to get the active configuration's
			/// name. It is null when that object is not a Project.
			/// </summary>
			public static VCP.VCConfiguration activeConfiguration(VCP.VCProject prj)
			{
				Project project = prj.Object as Project;

				if (project == null)
					return null;

				// This is the bare configuration name without the platform part. findConfiguration
				// returns the first engine configuration in collection order with that name, so in
				// a project with several platforms the collection order decides which one comes
				// back.
				String conf_name = project.ConfigurationManager.ActiveConfiguration.ConfigurationName;

				return findConfiguration(prj, conf_name);
			}
			
			/// <summary>
			/// Only C++ projects are converted; any other kind returns null without a cast being
			/// attempted.
			/// </summary>
			public static VCP.VCConfiguration activeConfiguration(Project prj)
			{
				if (VsProjectHelper.isCppProject(prj))
					return activeConfiguration(VsProjectHelper.toCppProject(prj));
					
				return null;
			}

			public static VCP.VCConfiguration findConfiguration(VCP.VCProject prj, String configName)
			{
				// An engine project whose Object is null is treated the same as a missing project.
				if (prj == null || prj.Object == null)
					return null;
				
				VCP.IVCCollection confs = prj.Configurations as VCP.IVCCollection;
				
				foreach(VCP.VCConfiguration conf in confs)
				{
					// Both names are lower-cased, so "Debug" matches "debug"; a null configName
					// throws.
					if (conf.ConfigurationName.ToLower() == configName.ToLower())
						return conf;
				}

				// Reached when no configuration name matches, including when the collection is
				// empty.
				return null;
			}
			
			public static VCP.VCCLCompilerTool getVcCompilerTool(VCP.VCConfiguration conf)
			{
				if (conf == null)
					return null;

				VCP.VCCLCompilerTool ret = null;

				VCP.IVCCollection tools = (conf.Tools) as VCP.IVCCollection;
				
				// Returns the first tool of the requested type. The three getters return null when
				// the configuration has no such tool.
				foreach (object t in tools)
				{
					// The as cast gives null for every other tool type, so the loop moves on to
					// the next tool.
					ret = t as VCP.VCCLCompilerTool;
					
					if (ret != null)
						return ret;
				}
			
				return null;
			}

			public static VCP.VCLibrarianTool getVcLibrarianTool(VCP.VCConfiguration conf)
			{
				if (conf == null)
					return null;

				VCP.VCLibrarianTool ret = null;

				VCP.IVCCollection tools = (conf.Tools) as VCP.IVCCollection;
				
				foreach (object t in tools)
				{
					ret = t as VCP.VCLibrarianTool;
					
					// After break, ret holds the tool that was found. When no tool matches, ret
					// holds null from the last failed cast, or its initial null when the
					// collection is empty. The result therefore equals the early-return form used
					// in getVcCompilerTool.
					if (ret != null)
						break;
				}
			
				return ret;
			}

			public static VCP.VCLinkerTool getVcLinkerTool(VCP.VCConfiguration conf)
			{
				if (conf == null)
					return null;

				VCP.VCLinkerTool ret = null;

				VCP.IVCCollection tools = (conf.Tools) as VCP.IVCCollection;
				
				foreach (object t in tools)
				{
					ret = t as VCP.VCLinkerTool;
					
					// Works the same way as the librarian lookup: the first linker tool found
					// wins, and null comes back when there is none.
					if (ret != null)
						break;
				}
			
				return ret;
			}
		}
		
		/// <summary>
		/// These are property names looked up on Configuration or project Properties. workingDir,
		/// command and commandArgs use them for both C# and VB projects.
		/// </summary>
		public class CSharp
		{
			public const String STARTUP_OBJECT = "StartUpObject";
			public const String OUTPUT_TYPE = "OutputType";
			public const String ROOT_NAMESPACE = "RootNamespace";
			public const String ASSEMBLY_NAME = "AssemblyName";
			
			public const String ASSEMBLY_ORG_KEYFILE = "AssemblyOriginatorKeyFile";
			public const String ASSEMBLY_CONTAINER_NAME = "AssemblyKeyContainerName";
			public const String ASSEMBLY_ORIGINATOR_KEY_MODE = "AssemblyOriginatorKeyMode";
			public const String DELAY_SIGN = "DelaySign";
			
			public const String WEB_SERVER = "WebServer";
			public const String WEB_SERVER_VERSION = "WebServerVersion";
			public const String SERVER_EXTENSIONS_VERSION = "ServerExtensionsVersion";
			public const String LINK_REPAIR = "LinkRepair";
			public const String OFFLINE_URL = "OfflineURL";
			public const String FILE_SHARE_PATH = "FileSharePath";
			public const String ACTIVE_FILE_SHARE_PATH = "ActiveFileSharePath";
			public const String WEB_ACCESS_METHOD = "WebAccessMethod";
			public const String DEFAULT_CLIENT_SCRIPT = "DefaultClientScript";
			public const String DEFAULT_TARGET_SCHEMA = "DefaultTargetSchema";
			public const String DEFAULT_HTML_PAGE_LAYUOT = "DefaultHTMLPageLayout";

			public const String FILE_NAME = "FileName";
			public const String FULL_PATH = "FullPath";
			public const String LOCAL_PATH = "LocalPath";
			public const String URL = "URL";
			
			public const String APPLICATION_ICON = "ApplicationIcon";
			public const String OPTION_STRICT = "OptionStrict";
			public const String REFERENCE_PATH = "ReferencePath";
			public const String OUTPUT_FILE_NAME = "OutputFileName";
			public const String OPTION_EXPLICIT = "OptionExplicit";
			public const String OPTION_COMPARE = "OptionCompare";

			public const String PROJECT_TYPE = "ProjectType";

			public const String DEFAULT_NAMESPACE = "DefaultNamespace";
			public const String PRE_BUILD_EVENT = "PreBuildEvent";
			public const String POST_BUILD_EVENT = "PostBuildEvent";
			public const String RUN_POST_BUILD_EVENT = "RunPostBuildEvent";
			public const String ASPNET_VERSION = "AspnetVersion";

			public const String DEBUG_SYMBOLS = "DebugSymbols";
			public const String DEFINE_DEBUG = "DefineDebug";
			public const String DEFINE_TRACE = "DefineTrace";
			public const String OUTPUT_PATH = "OutputPath";
			public const String INTERMEDIATE_PATH = "IntermediatePath";
			public const String DEFINE_CONSTANTS = "DefineConstants";
			public const String REMOVE_INTEGER_CHECKS = "RemoveIntegerChecks";
			public const String BASE_ADDRESS = "BaseAddress";
			public const String ALLOW_UNSAFE_BLOCKS = "AllowUnsafeBlocks";
			public const String CHECK_FOR_OVERFLOW = "CheckForOverflowUnderflow";
			public const String DOC_FILE = "DocumentationFile";
			public const String OPTIMIZE = "Optimize";
			public const String INCREMENTAL_BUILD = "IncrementalBuild";
			
			public const String START_PROGRAM = "StartProgram";
			/// <summary>
			/// Read by workingDir for C# and VB projects from the active configuration.
			/// </summary>
			public const String WORKING_DIR = "StartWorkingDirectory";
			public const String START_URL = "StartURL";
			public const String START_PAGE = "StartPage";
			public const String START_WITH_IE = "StartWithIE";
			/// <summary>
			/// Holds the same property name as START_PROGRAM; the debug command is read as the
			/// start program.
			/// </summary>
			public const String COMMAND = "StartProgram";
			/// <summary>
			/// Read by commandArgs for C# and VB projects; the value is returned as stored, with no
			/// macro expansion.
			/// </summary>
			public const String COMMAND_ARGS = "StartArguments";
			public const String ENABLE_ASP = "EnableASPDebugging";
			public const String ENABLE_ASPX = "EnableASPXDebugging";
			public const String UNMANAGED_DEBUGGING = "EnableUnmanagedDebugging";
			public const String START_ACTION = "StartAction";
			public const String WARNING_LEVEL = "WarningLevel";
			public const String TREAT_WARNING_AS_ERROR = "TreatWarningsAsErrors";
			public const String ENABLE_SQL_DEBUGGING = "EnableSQLServerDebugging";
			public const String FILE_ALIGNMENT = "FileAlignment";
			public const String REGISTER_FOR_COMINTEROP = "RegisterForComInterop";
			public const String CONFIGURATION_OVERRIDE = "ConfigurationOverrideFile";
			public const String REMOTE_DEBUG_ENABLE = "RemoteDebugEnabled";
			public const String REMOTE_DEBUG_MACHINE = "RemoteDebugMachine";

			public const String NO_WARN = "NoWarn";
			public const String NO_STD_LIB = "NoStdLib";
		}
		
		public class VB
		{
		}

		/// <summary>
		/// This is a marker value, not a project GUID; no Kind compares equal to it.
		/// </summary>
		public const String ALL_PROJECT_KIND    = "--ALL PROJECT KIND--";
		/// <summary>
		/// isCppProject compares this string with Kind using ordinal, case-sensitive string
		/// equality, so Kind must report it in exactly this letter case.
		/// </summary>
		public const String CPP_PROJECT_KIND    = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		/// <summary>
		/// Matched by isDeploymentProject through the same exact string comparison.
		/// </summary>
		public const String DEPLOYMENT_PROJECT_KIND = "{54435603-DBB4-11D2-8724-00A0C9A8B90C}";

		/// <summary>
		/// Any failure, such as a missing key or a value that is not a string, yields null instead
		/// of an exception.
		/// </summary>
		public static String getProjectGlobalsValue(Project project, String key)
		{
			String val = null;
			try
			{
				val = (String) project.Globals[key];
			}
			catch
			{
			}
			return val;
		}
		
		public static void setProjectGlobalsValue(Project project, String key, String value, bool persist)
		{
			// There is no null check here, so unlike getProjectGlobalsValue, any failure
			// propagates to the caller.
			project.Globals[key] = value;
			// The value is written before its persistence flag is set.
			project.Globals.set_VariablePersists(key, persist);
		}

		public static bool isCppProject(Project prj)
		{
			if (prj == null || prj.Object == null)
				return false;

			return prj.Kind == CPP_PROJECT_KIND;
		}
		
		public static bool isCSharpProject(Project prj)
		{
			if (prj == null || prj.Object == null)
				return false;
				
			// The C# and VB checks use the PrjKind constants from VSLangProj and not a literal in
			// this class.
			return prj.Kind == PrjKind.prjKindCSharpProject;
		}
		
		public static bool isVBProject(Project prj)
		{	
			if (prj == null || prj.Object == null)
				return false;
				
			return prj.Kind == PrjKind.prjKindVBProject;
		}
		
		public static bool isDeploymentProject(Project prj)
		{
			if (prj == null || prj.Object == null)
				return false;
				
			return prj.Kind == DEPLOYMENT_PROJECT_KIND;
		}
		
		public static VCP.VCProject toCppProject(Project prj)
		{
			if (prj == null || prj.Object == null)
				return null;
				
			// No kind check is made here; for a project whose Object is not a VC engine project,
			// the as cast returns null.
			return prj.Object as VCP.VCProject;
		}
		
		public static VSProject toCSharpProject(Project prj)
		{
			if (prj == null || prj.Object == null)
				return null;

			// The kind is checked before the cast, so a VB project passed here returns null even
			// though its Object would also cast to VSProject.
			if (isCSharpProject(prj))
				return prj.Object as VSProject;

			return null;
		}
		
		public static VSProject toVBProject(Project prj)
		{
			if (prj == null || prj.Object == null)
				return null;

			if (isVBProject(prj))
				return prj.Object as VSProject;

			return null;
		}
		
		/// <summary>
		/// C++ projects read the active configuration's debug settings. C# and VB read the named
		/// property from their active configuration. Other kinds give null.
		/// </summary>
		public static String workingDir(Project prj)
		{
			if (isCppProject(prj))
			{
				VCP.VCProject p = toCppProject(prj);
				// This goes through the engine project's Object back to the automation Project,
				// and null comes back if that mapping fails.
				VCP.VCConfiguration conf = Cpp.activeConfiguration(p);
				if (conf != null)
				{
					VCP.VCDebugSettings settings = conf.DebugSettings as VCP.VCDebugSettings;
					if (settings != null)
						return settings.WorkingDirectory;
				}
			}
			else if (isCSharpProject(prj) || isVBProject(prj))
			{
				// This is the top-level overload that returns an EnvDTE Configuration, not the Cpp
				// overload that returns an engine configuration.
				Configuration conf = activeConfiguration(prj);
				return configurationProperty(conf, CSharp.WORKING_DIR);
			}

			return null;
		}

		public static String command(Project prj)
		{
			if (isCppProject(prj))
			{
				VCP.VCProject p = toCppProject(prj);
				VCP.VCConfiguration conf = Cpp.activeConfiguration(p);
				if (conf != null)
				{
					VCP.VCDebugSettings settings = conf.DebugSettings as VCP.VCDebugSettings;
					if (settings != null)
						return settings.Command;
				}
			}
			else if (isCSharpProject(prj) || isVBProject(prj))
			{
				Configuration conf = activeConfiguration(prj);
				// COMMAND holds the same name as START_PROGRAM, so this returns the configured
				// start program.
				return configurationProperty(conf, CSharp.COMMAND);
			}

			return null;
		}
		
		public static String commandArgs(Project prj)
		{
			if (isCppProject(prj))
			{
				VCP.VCProject p = toCppProject(prj);
				VCP.VCConfiguration conf = Cpp.activeConfiguration(p);
				if (conf != null)
				{
					VCP.VCDebugSettings settings = conf.DebugSettings as VCP.VCDebugSettings;
					if (settings != null)
						return settings.CommandArguments;
				}
			}
			else if (isCSharpProject(prj) || isVBProject(prj))
			{
				Configuration conf = activeConfiguration(prj);
				return configurationProperty(conf, CSharp.COMMAND_ARGS);
			}

			return null;
		}

		/// <summary>
		/// Walks all items recursively. As a side effect it saves any open, modified document
		/// before listing it.
		/// </summary>
		public static ArrayList getAllProjectFiles(Project prj)
		{
			ArrayList list = new ArrayList();
			
			// The project must not be null; the list holds file paths, and nested files come
			// before the items that contain them.
			collectProjectFiles(list, prj.ProjectItems);
			return list;
		}

		/// <summary>
		/// An item is kept only when its code model reports one of these four language GUIDs. Items
		/// without a code model throw and are treated as not valid.
		/// </summary>
		public static bool isValidProjectItem(ProjectItem item)
		{
			bool valid = false;
			try
			{
				String lang = item.FileCodeModel.Language;
				if (lang == CodeModelLanguageConstants.vsCMLanguageMC ||
					lang == CodeModelLanguageConstants.vsCMLanguageVC ||
					lang == CodeModelLanguageConstants.vsCMLanguageCSharp ||
					lang == CodeModelLanguageConstants.vsCMLanguageVB)
					valid = true;
			}
			catch
			{
			}
			return valid;
		}
		
		private static void collectProjectFiles(ArrayList fList, ProjectItems items)
		{
			foreach (ProjectItem item in items)
			{
				if (item != null && item.Object != null)
				{
					// Any view of the document being open counts.
					if (item.get_IsOpen(EnvDTE.Constants.vsViewKindAny) == true &&
					    item.Document != null &&
					    !item.Document.Saved)
						item.Save(item.get_FileNames(1));

					// Child items are visited before the item itself, so nested files come first
					// in the list.
					if (item.ProjectItems != null)
						collectProjectFiles(fList, item.ProjectItems);

					if (isValidProjectItem(item))
						fList.Add(item.get_FileNames(1));
				}
			}
		}
		
		/// <summary>
		/// A missing property, a null configuration or a null value all give null.
		/// </summary>
		private static String configurationProperty(Configuration conf, String pName)
		{
			try
			{
				// Values that are not strings come back as their text form; for example, a boolean
				// property gives "True" or "False".
				if(conf != null)
					return conf.Properties.Item(pName).Value.ToString();

				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		
		public static Configuration activeConfiguration(Project prj)
		{
			if (prj == null || prj.Object == null)
				return null;
				
			// The active configuration here is a single configuration and platform pair taken from
			// the configuration manager.
			return prj.ConfigurationManager.ActiveConfiguration;
		}

		public static Configuration findConfiguration(Project prj, String configName)
		{
			if (prj == null || prj.Object == null)
				return null;

			// The first matching Configuration the manager enumerates is returned, so when several
			// platforms share a name, enumeration order picks the result.
			foreach (Configuration c in prj.ConfigurationManager)
			{
				// Unlike Cpp.findConfiguration, this comparison is case-sensitive.
				if (c.ConfigurationName == configName)
					return c;
			}

			return null;
		}
	}
}
