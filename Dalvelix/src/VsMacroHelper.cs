/*
 * Expands Visual Studio style $(Name) macros in a string, using the solution, an optional project
 * and configuration, the registry and the Studio install path. expand takes a Context (or builds
 * one from a StudioEnvironment with no project) and runs five groups of expansions plus an
 * optional custom table, pass after pass. It stops once no $(...) token is left or a pass changes
 * nothing, so values that themselves hold macros get expanded too. Each group fills a SortedList
 * of macro names and hands it to applyVars, which does the text replacement.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using EnvDTE;
using MS = Microsoft.Win32;
using System.IO;
using VCP = Microsoft.VisualStudio.VCProjectEngine;

namespace Dalvelix
{
	public class VsMacroHelper
	{
		/// <summary>
		/// Macro names are matched exactly as written between "$(" and ")"; applyVars builds a
		/// case-sensitive regex from them, so "$(intdir)" is not replaced.
		/// </summary>
		private static String INT_DIR = "IntDir";
		private static String OUT_DIR = "OutDir";

		private static String INPUT_DIR = "InputDir";
		private static String INPUT_NAME = "InputName";
		private static String INPUT_PATH = "InputPath";
		private static String INPUT_FILE_NAME = "InputFileName";
		private static String INPUT_EXT = "InputExt";
		
		private static String PROJECT_DIR = "ProjectDir";
		private static String PROJECT_NAME = "ProjectName";
		private static String PROJECT_PATH = "ProjectPath";
		private static String PROJECT_FILE_NAME = "ProjectFileName";
		private static String PROJECT_EXT = "ProjectExt";

		private static String TARGET_DIR = "TargetDir";
		private static String TARGET_NAME = "TargetName";
		private static String TARGET_PATH = "TargetPath";
		private static String TARGET_FILE_NAME = "TargetFileName";
		private static String TARGET_EXT = "TargetExt";

		private static String REMOTE_MACHINE = "RemoteMachine";

		private static String SOLUTION_DIR = "SolutionDir";
		private static String SOLUTION_NAME = "SolutionName";
		private static String SOLUTION_PATH = "SolutionPath";
		private static String SOLUTION_FILE_NAME = "SolutionFileName";
		private static String SOLUTION_EXT = "SolutionExt";
		private static String CONFIGURATION_NAME = "ConfigurationName";

		private static String VC_INSTALL_DIR = "VCInstallDir";
		private static String VS_INSTALL_DIR = "VSInstallDir";

		private static String FRAMEWORK_DIR = "FrameworkDir";
		private static String FRAMEWORK_VERSION = "FrameworkVersion";
		private static String FRAMEWORK_SDK_DIR = "FrameworkSDKDir";

		private static String DEVENV_DIR = "DevEnvDir";

		private static String PLATFORM_NAME = "PlatformName";
		private static String ROOT_NAMESPACE = "RootNamespace";
		private static String SAFE_PARENT_NAME = "SafeParentName";
		private static String SAFE_INPUT_NAME = "SafeInputName";

		/// <summary>
		/// Holds what the expanders read. Each three-argument constructor chains to the
		/// two-argument one, so a Context has either a configuration name or a custom table, never
		/// both.
		/// </summary>
		public class Context
		{
			private Solution m_sln;
			private Project m_prj;
			private String m_conf_name;
			
			private SortedList m_custom_vars;

			public Context(Solution s, Project p)
			{
				m_sln = s;
				m_prj = p;
			}

			public Context(Solution s, Project p, String configName)
				: this (s, p)
			{
				// The name is lower-cased before findConfiguration gets it; a null configName
				// throws NullReferenceException here.
				m_conf_name = configName.ToLower();
			}

			public Context(Solution s, Project p, SortedList customVars)
				: this (s, p)
			{
				m_custom_vars = customVars;
			}

			public Solution solution
			{
				get
				{
					return m_sln;
				}
			}

			public Project project
			{
				get
				{
					return m_prj;
				}
			}

			/// <summary>
			/// Resolved again on every read. Without a stored name it uses the project's active
			/// configuration name; without a project it returns null.
			/// </summary>
			public VCP.VCConfiguration configuration
			{
				get
				{
					if (m_conf_name == null)
					{
						if (m_prj != null)
						{
							Configuration c = m_prj.ConfigurationManager.ActiveConfiguration;
							return VsProjectHelper.Cpp.findConfiguration(m_prj.Object as VCP.VCProject, c.ConfigurationName);	
						}
					}
					else
					{
						if (m_prj != null)
							return VsProjectHelper.Cpp.findConfiguration(m_prj.Object as VCP.VCProject, m_conf_name);
					}
						
					return null;
				}
			}

			public SortedList custom_vars
			{
				get
				{
					return m_custom_vars;
				}
			}
		}

		/// <summary>
		/// No project is given, so Project*, Input*, Target*, IntDir, OutDir and PlatformName
		/// expand to empty strings.
		/// </summary>
		public static String expand(StudioEnvironment e,
									String varValue)
		{
			Context c = new Context(e.appObject.Solution, null);
			return expand(c, varValue);
		}

		public static String expand(Context context,
									String varValue)
		{
			// A null context or value yields null rather than the input string.
			if (context == null ||
				varValue == null)
				return null;
				
			// The range A-z also spans the punctuation between Z and a, such as '_', so
			// "$(My_Var)" counts as a pending token, and so do names with digits, such as
			// "$(Var2)". Unknown tokens are left in place, and the no-change check stops the loop.
			Regex r = new Regex(@"\$\([a-zA-z0-9]*\)");
				
			while (r.Match(varValue).Success)
			{
				// The string == below compares content. For example, "$(Unknown)" comes out of a
				// pass unchanged, so the loop ends and the token stays in the result.
				String previous = varValue;

				// Built-in groups run before the custom table and set known names to "" by
				// default. A custom entry with a built-in name, such as SolutionDir, is therefore
				// never used.
				varValue = expandStudioRelatedMacro(context, varValue);
				varValue = expandFrameworkRelatedMacro(context, varValue);
				varValue = expandTargetRelatedMacro(context, varValue);
				varValue = expandSolutionRelatedMacro(context, varValue);
				varValue = expandProjectRelatedMacro(context, varValue);
		
				if (context.custom_vars != null)
					varValue = applyVars(context.custom_vars, varValue);

				if (varValue == previous)
					break;
			}

			return varValue;
		}
		
		private static String expandSolutionRelatedMacro(Context context,
														 String varValue)
		{	
			SortedList vars = new SortedList();
			
			// The defaults make known solution macros vanish rather than remain when there is no
			// solution.
			vars[SOLUTION_DIR] = "";
			vars[SOLUTION_NAME] = "";
			vars[SOLUTION_PATH] = "";
			vars[SOLUTION_FILE_NAME] = "";
			vars[SOLUTION_EXT] = "";
			vars[CONFIGURATION_NAME] = "";

			if (context.solution != null)
			{
				vars[SOLUTION_PATH] = context.solution.FullName;
				vars[SOLUTION_DIR] = Path.GetDirectoryName(context.solution.FullName);
				vars[SOLUTION_FILE_NAME] = Path.GetFileName(context.solution.FullName);
				vars[SOLUTION_NAME] = Path.GetFileNameWithoutExtension(context.solution.FullName);
				vars[SOLUTION_EXT] = Path.GetExtension(context.solution.FullName);
				// This is the solution's active build configuration, not the Context's
				// configuration name.
				vars[CONFIGURATION_NAME] = context.solution.SolutionBuild.ActiveConfiguration.Name;
			}
			
			return applyVars(vars, varValue);
		}
		
		private static String expandProjectRelatedMacro(Context context,
														String varValue)
		{	
			SortedList vars = new SortedList();

			vars[PROJECT_DIR] = "";
			vars[PROJECT_NAME] = "";
			vars[PROJECT_PATH] = "";
			vars[PROJECT_FILE_NAME] = "";
			vars[PROJECT_EXT] = "";
			vars[INT_DIR] = "";
			vars[OUT_DIR] = "";
			vars[PLATFORM_NAME] = "";

			if (context.project != null && context.project.Object != null)
			{
				vars[PROJECT_PATH] = context.project.FullName;
				vars[PROJECT_DIR] = Path.GetDirectoryName(context.project.FullName);
				vars[PROJECT_NAME] = Path.GetFileNameWithoutExtension(context.project.FullName);
				vars[PROJECT_FILE_NAME] = Path.GetFileName(context.project.FullName);
				vars[PROJECT_EXT] = Path.GetExtension(context.project.FullName);

				// Target and IntDir/OutDir values may still contain macros such as
				// $(ConfigurationName); the next pass of expand replaces them.
				VCP.VCConfiguration c = context.configuration;
				
				if (c != null)
				{
					vars[INT_DIR] = c.IntermediateDirectory;
					vars[OUT_DIR] = c.OutputDirectory;
					// The configuration's name is "Config|Platform", e.g. "Debug|Win32".
					vars[PLATFORM_NAME] = c.Name.Substring(c.Name.IndexOf('|') + 1);
				}
			}

			// Input* macros mirror the project values, so "$(InputName)" gives the project file's
			// name without its extension.
			vars[INPUT_DIR] = vars[PROJECT_DIR];
			vars[INPUT_NAME] = vars[PROJECT_NAME];
			vars[INPUT_PATH] = vars[PROJECT_PATH];
			vars[INPUT_FILE_NAME] = vars[PROJECT_FILE_NAME];
			vars[INPUT_EXT] = vars[PROJECT_EXT];

			return applyVars(vars, varValue);
		}

		private static String expandTargetRelatedMacro(Context context,
													   String varValue)
		{	
			SortedList vars = new SortedList();
			
			vars[TARGET_DIR] = "";
			vars[TARGET_NAME] = "";
			vars[TARGET_PATH] = "";
			vars[TARGET_FILE_NAME] = "";
			vars[TARGET_EXT] = "";

			if (context.project != null && context.project.Object != null)
			{
				VCP.VCConfiguration c = context.configuration;
				if (c != null)
				{
					String out_file = null;
					
					// Only applications, DLLs and static libraries set out_file; any other type
					// leaves all Target* macros empty.
					if (c.ConfigurationType == VCP.ConfigurationTypes.typeApplication ||
						c.ConfigurationType == VCP.ConfigurationTypes.typeDynamicLibrary)
					{
						VCP.VCLinkerTool linker = VsProjectHelper.Cpp.getVcLinkerTool(c);
						if (linker != null)
							out_file = linker.OutputFile;	
					}

					if (c.ConfigurationType == VCP.ConfigurationTypes.typeStaticLibrary)
					{
						VCP.VCLibrarianTool libr = VsProjectHelper.Cpp.getVcLibrarianTool(c);
						if (libr != null)
							out_file = libr.OutputFile;	
					}
					
					if (out_file != null)
					{
						if (context.project != null)
							out_file = Path.Combine(Path.GetDirectoryName(context.project.FullName), out_file);

						vars[TARGET_PATH] = out_file;
						vars[TARGET_DIR] = Path.GetDirectoryName(out_file);
						vars[TARGET_NAME] = Path.GetFileNameWithoutExtension(out_file);
						vars[TARGET_FILE_NAME] = Path.GetFileName(out_file);
						vars[TARGET_EXT] = Path.GetExtension(out_file);
					}
				}
			}
			
			return applyVars(vars, varValue);
		}

		private static String expandFrameworkRelatedMacro(Context context,
														String varValue)
		{	
			SortedList vars = new SortedList();
			
			vars[FRAMEWORK_DIR] = "";
			vars[FRAMEWORK_VERSION] = "";
			vars[FRAMEWORK_SDK_DIR] = "";
			
			// The registry is read under HKEY_LOCAL_MACHINE on every call, and so on every pass of
			// expand.
			MS::RegistryKey software = MS::Registry.LocalMachine.OpenSubKey("Software");
			MS::RegistryKey microsoft = software.OpenSubKey("Microsoft");
			MS::RegistryKey key = microsoft;
			
			if (key != null)
				key = key.OpenSubKey(".NETFramework");
				
			if (key != null)
			{
				// An absent value expands to an empty string.
				vars[FRAMEWORK_DIR] = key.GetValue("InstallRoot", "");
				vars[FRAMEWORK_SDK_DIR] = key.GetValue("sdkInstallRootv1.1", "");
				// The version is that of the runtime running this code, not a value read from the
				// registry.
				vars[FRAMEWORK_VERSION] = Environment.Version.ToString();
				key.Close();
			}
			if (microsoft != null)
				microsoft.Close();
			software.Close();
			
			return applyVars(vars, varValue);
		}

		private static String expandStudioRelatedMacro(Context context,
													   String varValue)
		{	
			SortedList vars = new SortedList();
			
			vars[VC_INSTALL_DIR] = "";
			vars[VS_INSTALL_DIR] = "";
			vars[DEVENV_DIR] = "";
			
			if (context.solution != null)
			{
				_DTE dte = (_DTE) context.solution.DTE;
				vars[VS_INSTALL_DIR] = StudioEnvironment.getVisualStudioInstallPath(dte);
				// VCInstallDir and DevEnvDir are fixed subfolders of the install path: "vc7" and
				// "Common7\IDE".
				vars[VC_INSTALL_DIR] = Path.Combine(vars[VS_INSTALL_DIR] as String, "vc7");
				vars[DEVENV_DIR] = Path.Combine(vars[VS_INSTALL_DIR] as String, "Common7\\IDE");
			}
			
			return applyVars(vars, varValue);
		}
		
		/// <summary>
		/// Replaces each $(key) with its value. Null values, including registry values that are
		/// not strings, are skipped and leave the token in place.
		/// </summary>
		private static String applyVars(SortedList vars, String varStr)
		{
			// Keys are visited in SortedList order, which is alphabetical. Each key's regex
			// replaces every occurrence, not only the first.
			foreach (String key in vars.Keys)
			{
				Regex r = new Regex(@"\$\(" + key + @"\)");
				
				String val = vars[key] as String;
				
				if (val == null)
					continue;
				
				// For a rooted value the replacing starts at the first $(key), and the text
				// before that token is kept. For example, "x $(SolutionDir)" becomes "x C:\sln".
				if (!Path.IsPathRooted(val))
					varStr = r.Replace(varStr, val);
				else
				{
					int idx = varStr.IndexOf("$(" + key + ")", 0);
					if (idx != -1)
					{
						varStr = varStr.Substring(0, idx) + r.Replace(varStr.Substring(idx), val);
					}
				}
			}
			
			return varStr;
		}
	}
}
