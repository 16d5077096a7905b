/*
 * Maps a C# project's build and debug settings onto Visual Studio automation objects.
 * CSharpConfigurationPropertiesWrapper exposes one configuration's named property collection
 * through the typed VSLangProj.ProjectConfigurationProperties interface, reading and writing each
 * value by its string key on every access. CSharpProjectBuilder creates a project from a template,
 * adds files to it and, in setSettings, copies a CSharpProjectSection into a project. It writes
 * the project-wide values first, then the values for each configuration whose lowercased name has
 * a platform section, then the assembly references.
 */
using System;
using EnvDTE;
using VSLangProj;

namespace Dalvelix
{
    /// <summary>
    /// C#-specific properties for project configuration.
    /// </summary>
    public class CSharpConfigurationPropertiesWrapper: VSLangProj.ProjectConfigurationProperties
    {
        /// <summary>
        /// Holds the configuration's property collection that every accessor queries by key. No
        /// values are cached, so each get reads the current value from Visual Studio and each set
        /// writes through at once.
        /// </summary>
        private EnvDTE.Properties m_properties = null;
        /// <summary>
        /// A null argument is not rejected here, and any later property access then throws
        /// NullReferenceException.
        /// </summary>
        public CSharpConfigurationPropertiesWrapper(EnvDTE.Properties properties)
        {
            m_properties = properties;
        }

        #region Expose VSLangProj.ProjectConfigurationProperties interface
        /// <summary>
        /// The extender members are implemented only to satisfy the interface and always return
        /// null.
        /// </summary>
        public object get_Extender(string s)
        {
            return null;
        }

        /// <summary>
        /// Like the extender members, the identifier is reported as null rather than read from the
        /// property collection.
        /// </summary>
        public string __id
        {
            get { return null; }
        }

        public object ExtenderNames
        {
            get { return null; }
        }

        public string ExtenderCATID
        {
            get { return null; }
        }

        /// <summary>
        /// The bool, uint and enum getters unbox the raw Value, so a null or differently typed
        /// value throws instead of giving a default. For example, a value boxed as int makes the
        /// (bool) cast fail with InvalidCastException.
        /// </summary>
        public bool DebugSymbols
        {
            get { return (bool) m_properties.Item("DebugSymbols").Value; }
            // Setters box a value of the declared type, so writing false stores a boxed bool that
            // the getter can unbox again.
            set { m_properties.Item("DebugSymbols").Value = value; }
        }

        public bool DefineDebug
        {
            get { return (bool) m_properties.Item("DefineDebug").Value; }
            set { m_properties.Item("DefineDebug").Value = value; }
        }

        public bool DefineTrace
        {
            get { return (bool) m_properties.Item("DefineTrace").Value; }
            set { m_properties.Item("DefineTrace").Value = value; }
        }

        /// <summary>
        /// String getters use 'as', so a null or non-string value comes back as null without an
        /// exception, while setters pass null straight through to the property.
        /// </summary>
        public string OutputPath
        {
            get { return m_properties.Item("OutputPath").Value as string; }
            set { m_properties.Item("OutputPath").Value = value; }
        }

        public string IntermediatePath
        {
            get { return m_properties.Item("IntermediatePath").Value as string; }
            set { m_properties.Item("IntermediatePath").Value = value; }
        }

        public string DefineConstants
        {
            get { return m_properties.Item("DefineConstants").Value as string; }
            set { m_properties.Item("DefineConstants").Value = value; }
        }

        public bool RemoveIntegerChecks
        {
            get { return (bool) m_properties.Item("RemoveIntegerChecks").Value; }
            set { m_properties.Item("RemoveIntegerChecks").Value = value; }
        }

        /// <summary>
        /// The value is unboxed directly to uint, so a value boxed as any other numeric type makes
        /// the getter throw.
        /// </summary>
        public uint BaseAddress
        {
            get { return (uint) m_properties.Item("BaseAddress").Value; }
            set { m_properties.Item("BaseAddress").Value = value; }
        }

        public bool AllowUnsafeBlocks
        {
            get { return (bool) m_properties.Item("AllowUnsafeBlocks").Value; }
            set { m_properties.Item("AllowUnsafeBlocks").Value = value; }
        }

        public bool CheckForOverflowUnderflow
        {
            get { return (bool) m_properties.Item("CheckForOverflowUnderflow").Value; }
            set { m_properties.Item("CheckForOverflowUnderflow").Value = value; }
        }

        public string DocumentationFile
        {
            get { return m_properties.Item("DocumentationFile").Value as string; }
            set { m_properties.Item("DocumentationFile").Value = value; }
        }

        public bool Optimize
        {
            get { return (bool) m_properties.Item("Optimize").Value; }
            set { m_properties.Item("Optimize").Value = value; }
        }

        public bool IncrementalBuild
        {
            get { return (bool) m_properties.Item("IncrementalBuild").Value; }
            set { m_properties.Item("IncrementalBuild").Value = value; }
        }

        public string StartProgram
        {
            get { return m_properties.Item("StartProgram").Value as string; }
            set { m_properties.Item("StartProgram").Value = value; }
        }

        public string StartWorkingDirectory
        {
            get { return m_properties.Item("StartWorkingDirectory").Value as string; }
            set { m_properties.Item("StartWorkingDirectory").Value = value; }
        }

        public string StartURL
        {
            get { return m_properties.Item("StartURL").Value as string; }
            set { m_properties.Item("StartURL").Value = value; }
        }

        public string StartPage
        {
            get { return m_properties.Item("StartPage").Value as string; }
            set { m_properties.Item("StartPage").Value = value; }
        }

        public string StartArguments
        {
            get { return m_properties.Item("StartArguments").Value as string; }
            set { m_properties.Item("StartArguments").Value = value; }
        }

        public bool StartWithIE
        {
            get { return (bool) m_properties.Item("StartWithIE").Value; }
            set { m_properties.Item("StartWithIE").Value = value; }
        }

        public bool EnableASPDebugging
        {
            get { return (bool) m_properties.Item("EnableASPDebugging").Value; }
            set { m_properties.Item("EnableASPDebugging").Value = value; }
        }

        public bool EnableASPXDebugging
        {
            get { return (bool) m_properties.Item("EnableASPXDebugging").Value; }
            set { m_properties.Item("EnableASPXDebugging").Value = value; }
        }

        public bool EnableUnmanagedDebugging
        {
            get { return (bool) m_properties.Item("EnableUnmanagedDebugging").Value; }
            set { m_properties.Item("EnableUnmanagedDebugging").Value = value; }
        }

        public prjStartAction StartAction
        {
            // The stored value is cast straight to the enum, so its underlying numbers must match
            // prjStartAction.
            get { return (prjStartAction) m_properties.Item("StartAction").Value; }
            set { m_properties.Item("StartAction").Value = value; }
        }

        public prjWarningLevel WarningLevel
        {
            get { return (prjWarningLevel) m_properties.Item("WarningLevel").Value; }
            set { m_properties.Item("WarningLevel").Value = value; }
        }

        public bool TreatWarningsAsErrors
        {
            get { return (bool) m_properties.Item("TreatWarningsAsErrors").Value; }
            set { m_properties.Item("TreatWarningsAsErrors").Value = value; }
        }

        public bool EnableSQLServerDebugging
        {
            get { return (bool) m_properties.Item("EnableSQLServerDebugging").Value; }
            set { m_properties.Item("EnableSQLServerDebugging").Value = value; }
        }

        /// <summary>
        /// Read with the same direct uint unboxing as BaseAddress, so the stored value must be
        /// boxed as uint for the getter to succeed.
        /// </summary>
        public uint FileAlignment
        {
            get { return (uint) m_properties.Item("FileAlignment").Value; }
            set { m_properties.Item("FileAlignment").Value = value; }
        }

        public bool RegisterForComInterop
        {
            get { return (bool) m_properties.Item("RegisterForComInterop").Value; }
            set { m_properties.Item("RegisterForComInterop").Value = value; }
        }

        public string ConfigurationOverrideFile
        {
            get { return m_properties.Item("ConfigurationOverrideFile").Value as string; }
            set { m_properties.Item("ConfigurationOverrideFile").Value = value; }
        }

        public bool RemoteDebugEnabled
        {
            get { return (bool) m_properties.Item("RemoteDebugEnabled").Value; }
            set { m_properties.Item("RemoteDebugEnabled").Value = value; }
        }

        public string RemoteDebugMachine
        {
            get { return m_properties.Item("RemoteDebugMachine").Value as string; }
            set { m_properties.Item("RemoteDebugMachine").Value = value; }
        }

        #endregion
    }

	/// <summary>
	/// Builds empty C# projects from the Visual Studio template and applies CSharpProjectSection
	/// settings to them.
	/// </summary>
	public class CSharpProjectBuilder: IProjectBuilder
	{
        /// <summary>
        /// Automation root supplied to the constructor and kept for the builder's lifetime. It is
        /// used to find the install path and to reach the open solution.
        /// </summary>
        private EnvDTE._DTE m_appObject = null;

        public CSharpProjectBuilder(EnvDTE._DTE appObject)
        {
            m_appObject = appObject;
        }

		/// <summary>
		/// Silently does nothing for a non-C# project or a .resx file. The extension test is an
		/// exact, case-sensitive comparison, so a file named Main.RESX is not filtered out and gets
		/// added.
		/// </summary>
		public override void addFile(EnvDTE.Project prj, string fileToAdd)
		{
            Tracer.debug("Add file to C# project. File:" + fileToAdd);
			// .resx files are never added directly. They are only used as a marker for the
			// matching source file below.
			if(VsProjectHelper.isCSharpProject(prj) && System.IO.Path.GetExtension(fileToAdd) != ".resx")
			{
				// The returned item is kept because its properties are changed below when a
				// resource file is found.
				ProjectItem item = prj.ProjectItems.AddFromFile(fileToAdd);
                // A source file with a .resx file of the same base name next to it, for example
                // Main.cs with Main.resx, is marked with SubType "Form" so it opens in the
                // designer.
                string resFile   = System.IO.Path.ChangeExtension(fileToAdd, "resx");
                // The check looks at the disk, not the project, so the resource file must already
                // exist when the source file is added. ChangeExtension turns src\Main.cs into
                // src\Main.resx.
                if(System.IO.File.Exists(resFile))
                {
                    Properties props    = item.Properties;
                    Property  subType   = props.Item("SubType");
                    subType.Value       = "Form";
                }
			}
		}

		/// <summary>
		/// Callers must handle a null result, which comes back when the folder already exists.
		/// Otherwise the result is whatever the name lookup after template creation finds.
		/// </summary>
		public override EnvDTE.Project createEmptyProject(string projectName, string projectDir)
		{
			Tracer.debug("Creating C# empty project");
			// Returns null without creating anything when the target folder already exists,
			// because the template would write into it.
			if(System.IO.Directory.Exists(projectDir)) 
				return null;

			string home  = StudioEnvironment.getVisualStudioInstallPath(m_appObject);
			// Resolved relative to the install path like the C++ template, so it depends on the
			// standard folder layout.
			string vsz   = System.IO.Path.Combine(home, @"..\..\vc#\CSharpProjects\CSharpEmpty.vsz");

            EnvDTE._Solution sol = m_appObject.Solution as EnvDTE._Solution;
            // The last argument, false, adds the project to the currently open solution instead of
            // closing that solution first.
            sol.AddFromTemplate(vsz, projectDir, projectName, false);

			// The lookup is by name only, so it cannot tell the new project apart from an existing
			// project with the same name.
			return VsSolutionHelper.getProjectByName(m_appObject.Solution, projectName);
		}

		/// <summary>
		/// Returns false when configSection is not a CSharpProjectSection or when any step outside
		/// the per-reference handler throws. Failed references alone still give true.
		/// </summary>
		public override bool setSettings(EnvDTE.Project prj, Section configSection)
		{
            Tracer.debug("Set settings for C# project.");
			CSharpProjectSection csSection = configSection as CSharpProjectSection;
			if(csSection == null)
                return false;

			Tracer.debug("Section to CSharpSection cast was successful");
            // Any failure while setting properties is reported through the UI and turned into a
            // false result. Settings applied before the failure stay in place.
            try
            {
                // Project-wide values come from csSection.common and are written through
                // prj.Properties before any configuration is touched.
                VSLangProj.ProjectProperties commonProperties = new CSharpProjectPropertiesWrapper(prj.Properties);
                if (commonProperties != null)
                {
                    Tracer.debug("Set common properties for C# project");
                    commonProperties.OutputType = csSection.common.outputType;
                    commonProperties.StartupObject = csSection.common.startupObject;
                    commonProperties.AssemblyOriginatorKeyFile = csSection.common.wrapperKeyFile;
                    commonProperties.AssemblyKeyContainerName = csSection.common.wrapperKeyName;
                    commonProperties.DefaultHTMLPageLayout = csSection.common.pageLayout;
                    commonProperties.DefaultTargetSchema = csSection.common.targetSchema;
                    commonProperties.DefaultClientScript = csSection.common.clientScriptLang;
                }

                // Each configuration from the ConfigurationManager gets its own wrapper over its
                // own property collection, so a value set for Debug does not affect Release.
                foreach (EnvDTE.Configuration configuration in prj.ConfigurationManager)
                {
					ProjectConfigurationProperties configProp = new CSharpConfigurationPropertiesWrapper(configuration.Properties);
					// The platform is chosen by the lowercased configuration name, and
					// configurations without a matching platform are left unchanged.
					CSharpProjectSection.PlatformSection platform = csSection.platform(configuration.ConfigurationName.ToLower());
					if(platform != null)
					{
						// Each assignment writes straight to Visual Studio. If one throws, for
						// example on a value the property rejects, control jumps to the outer
						// catch. Earlier assignments and configurations stay applied, and the rest
						// are left untouched.
						configProp.AllowUnsafeBlocks 				= platform.build.allowUnsafeCodeBlocks;
						configProp.BaseAddress 						= platform.advanced.baseAddress;
						configProp.CheckForOverflowUnderflow 		= platform.build.checkForOverflow;
						configProp.DebugSymbols 					= platform.build.generateDebugInfo;
						configProp.DefineConstants					= platform.build.conditionalCompilationConstants;
						configProp.DocumentationFile				= platform.build.xmlDocFile;
						configProp.EnableASPDebugging				= platform.debugging.enableAspDebugging;
						configProp.EnableASPXDebugging				= platform.debugging.enableAspNetDebugging;
						configProp.EnableSQLServerDebugging			= platform.debugging.enableSqlDebugging;
						configProp.EnableUnmanagedDebugging			= platform.debugging.enableUnmanagedDebugging;
						configProp.FileAlignment					= platform.advanced.fileAlignment;
						configProp.IncrementalBuild					= platform.advanced.incrementalBuild;
						configProp.Optimize							= platform.build.optimizeCode;
						configProp.OutputPath						= platform.build.outputPath;
						configProp.RemoteDebugEnabled				= platform.debugging.enableRemoteDebugging;
						configProp.RemoteDebugMachine				= platform.debugging.remoteDebugMachine;
						// StartAction and WarningLevel receive enum values from the section, which
						// the wrapper stores as they are and later reads back with a direct cast.
						configProp.StartAction						= platform.debugging.debugMode;
						configProp.StartArguments					= platform.debugging.commandLineArgs; 
						configProp.StartPage						= platform.debugging.startPage;
						configProp.StartProgram						= platform.debugging.startApplication;
						configProp.StartWorkingDirectory			= platform.debugging.workingDir;
						configProp.TreatWarningsAsErrors    		= platform.build.warningsAsErrors;
						configProp.WarningLevel						= platform.build.warningLevel;
					}
                }
                // References are added after the configuration settings. A failed reference is
                // logged and the rest are still tried.
                VSProject vsProject = VsProjectHelper.toCSharpProject(prj);

                // A null references array makes the foreach throw. The outer catch then returns
                // false after all configuration settings have already been written.
                string[] references = csSection.common.references;
                foreach (string reference in references)
                {
                    try
                    {
                        // Whitespace around each entry is trimmed, so " System.Xml" is passed on
                        // as "System.Xml".
                        vsProject.References.Add(reference.Trim());
                    }
                    catch
                    {
                        // The logged text is the untrimmed entry, so it can differ in spacing from
                        // what was passed to Add.
                        Tracer.error("Can not add reference:" + reference);
                    }
                }
			}
			catch(System.Exception ex)
			{
				// The exception is handed to the UI helper with the method name as context, and
				// the settings already applied are not rolled back.
				VsUIHelper.exception(ex, "CSharpProjectBuilder.setSettings");
				return false;
			}
            // Reached only when every step except the individual reference additions has
            // succeeded.
            return true;
        }
    }
}
