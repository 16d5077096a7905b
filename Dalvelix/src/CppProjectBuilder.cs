/*
 * Creates and configures Visual Studio C++ projects through the automation model, driven by a
 * parsed CppProjectSection. createEmptyProject adds a project to the open solution from a template
 * found relative to the install path, then looks it up by name. addFile and setSettings work on a
 * project passed in, such as one returned by createEmptyProject. setSettings copies references,
 * then walks every configuration and applies directories, project type and the compiler, linker
 * and librarian options from the platform group whose name matches the configuration. The host
 * automation object is supplied once at construction and is what createEmptyProject uses to reach
 * the install path and solution.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using VSLangProj;
using Microsoft.VisualStudio.VCProjectEngine;

namespace Dalvelix
{
	public class CppProjectBuilder: IProjectBuilder
	{
        /// <summary>
        /// Host automation object set by the constructor; createEmptyProject reads both the install
        /// path and the solution through it, so it must be non-null before that call.
        /// </summary>
        private EnvDTE._DTE m_appObject = null;

        public CppProjectBuilder(EnvDTE._DTE appObject)
        {
            m_appObject = appObject;
        }

		/// <summary>
		/// Builds the template path, asks the solution to instantiate it under projectDir with the
		/// given name, then returns the project found by that name rather than using the result of
		/// AddFromTemplate.
		/// </summary>
		public override EnvDTE.Project createEmptyProject(string projectName, string projectDir)
		{
            Tracer.debug("Creating empty C++ project.");
			string home  = StudioEnvironment.getVisualStudioInstallPath(m_appObject);
            // Path.Combine only concatenates, so the two ".." steps are resolved by the file
            // system; for a hypothetical home of C:\VS\Common7\IDE the template resolves to
            // C:\VS\vc7\vcprojects\mc++emptyproj.vsz.
            string vsz   = Path.Combine(home, @"..\..\vc7\vcprojects\mc++emptyproj.vsz");
            
            EnvDTE._Solution sol = m_appObject.Solution as EnvDTE._Solution;
            // The final false is the Exclusive flag of AddFromTemplate, so the new project joins
            // the currently open solution instead of replacing it.
            sol.AddFromTemplate(vsz, projectDir, projectName, false);

            return VsSolutionHelper.getProjectByName(m_appObject.Solution, projectName);
		}

		/// <summary>
		/// Adds one file to the VC project; when the helper yields null for this project, nothing
		/// is added and only the trace line is written.
		/// </summary>
		public override void addFile(EnvDTE.Project prj, string fileToAdd)
		{
            Tracer.debug("Add file to C++ project. File:" + fileToAdd);
			VCProject cpp = VsProjectHelper.toCppProject(prj);
			if(cpp != null)
			{
				cpp.AddFile(fileToAdd);
			}
        }
		/// <summary>
		/// Returns false and changes nothing unless the project converts to a VC project and the
		/// section really is a CppProjectSection; otherwise it applies references first, then
		/// per-configuration settings, and returns true.
		/// </summary>
		public override bool setSettings(EnvDTE.Project prj, Section configSection)
		{
            Tracer.debug("Set settings for C++ project");
            VCProject cppProj     = VsProjectHelper.toCppProject(prj);
			CppProjectSection cfg = configSection as CppProjectSection;
			if(cppProj != null && cfg != null)
			{
				string[] references = cfg.directories.references;
				foreach(string reference in references)
				{
					// Each reference is added on its own, so a failing one is logged and skipped
					// while the remaining references are still attempted.
					try
					{
						cppProj.AddAssemblyReference(reference);
					}
					catch
					{
                        Tracer.error("Can not add reference:" + reference);
					}
				}

				
				// Every configuration receives the same directories, project type and managed
				// flag; only the tool options below differ, through the platform group chosen by
				// configuration name.
				IVCCollection configurations = cppProj.Configurations as IVCCollection;
				foreach(VCConfiguration config in configurations )
				{
					// Lowercased so the lookup key is, for example, "debug" for a configuration
					// named "Debug"; the platform group in the section must carry that lowercase
					// name to be found.
					string configName     = config.ConfigurationName.ToLower();
                    config.IntermediateDirectory = cfg.directories.intermediateDir;
                    config.OutputDirectory       = cfg.directories.outputDir;
					config.ConfigurationType     = cfg.projectType;
					// The boolean chooses between building a managed assembly and leaving the
					// managed setting unset.
					config.ManagedExtensions     = cfg.useManagedExtensions ? compileAsManagedOptions.managedAssembly : compileAsManagedOptions.managedNotSet;

					// When no group matches, this configuration keeps only the directory, type and
					// managed settings applied above and its tool options are left untouched.
					PlatformSection platform     = cfg.platform(configName);
					if(platform != null)
					{
						// Each tool is fetched separately and each block below runs only when its
						// tool was found, so one configuration can receive compiler and linker
						// settings while another receives compiler and librarian settings.
						VCCLCompilerTool compiler	= VsProjectHelper.Cpp.getVcCompilerTool(config);
						VCLinkerTool linker 		= VsProjectHelper.Cpp.getVcLinkerTool(config);
						VCLibrarianTool librarian 	= VsProjectHelper.Cpp.getVcLibrarianTool(config);
						if(compiler != null)
						{
							// Compiler values are copied one-to-one from the subgroups of the
							// compiler section; only exception handling needs a conversion.
							CompilerSection compSec = platform.compilerSection;
							compiler.AdditionalIncludeDirectories = compSec.general.additionalIncludeDirs;
							compiler.AdditionalUsingDirectories   = compSec.general.additionalUsingDirs;
							compiler.DebugInformationFormat       = compSec.general.debugInformationFormat;
							compiler.SuppressStartupBanner		  = compSec.general.suppressStartupBanner;
							compiler.WarningLevel                 = compSec.general.warningLevel;
							compiler.Detect64BitPortabilityProblems = compSec.general.portability64;
							compiler.WarnAsError			      = compSec.general.warnAsError;
							compiler.Optimization				  = compSec.optimization.optimization;
							compiler.InlineFunctionExpansion  	  = compSec.optimization.inlineFunctionExpansion;
							compiler.EnableIntrinsicFunctions	  = compSec.optimization.enableIntrinsicFunctions;
							compiler.FavorSizeOrSpeed 					= compSec.optimization.favorSizeOrSpeed;
							compiler.OmitFramePointers 					= compSec.optimization.omitFramePointers;
							compiler.EnableFiberSafeOptimizations 		= compSec.optimization.enableFiberOptimization;
							compiler.PreprocessorDefinitions				= compSec.preprocessor.preprocessorDefinitions;
							compiler.IgnoreStandardIncludePath 			= compSec.preprocessor.ignoreStandardIncludePath;
							compiler.GeneratePreprocessedFile 			= compSec.preprocessor.generatePreprocessedFile;
							compiler.KeepComments							= compSec.preprocessor.keepComments;

							compiler.StringPooling						= compSec.codeGeneration.stringPooling;
							compiler.MinimalRebuild						= compSec.codeGeneration.minimalRebuild;
							// The section stores exception handling as a boolean, mapped here onto
							// the yes/no values of the engine enumeration.
							compiler.ExceptionHandling					= compSec.codeGeneration.exceptionHandling ? cppExceptionHandling.cppExceptionHandlingYes : cppExceptionHandling.cppExceptionHandlingNo;
							compiler.SmallerTypeCheck						= compSec.codeGeneration.smallerTypeCheck;
							compiler.BasicRuntimeChecks					= compSec.codeGeneration.basicRuntimeChecks;
							compiler.RuntimeLibrary						= compSec.codeGeneration.runtimeLibrary;
							compiler.StructMemberAlignment				= compSec.codeGeneration.structMemberAlignment;
							compiler.BufferSecurityCheck					= compSec.codeGeneration.bufferSecurityCheck;
							compiler.EnableFunctionLevelLinking			= compSec.codeGeneration.enableFunctionLevelLinking;
							compiler.EnableEnhancedInstructionSet		= compSec.codeGeneration.enhancedInstructionSet;
							compiler.DisableLanguageExtensions			= compSec.language.disableLanguageExtensions;
							compiler.DefaultCharIsUnsigned				= compSec.language.defaultCharUnsigned;
							compiler.TreatWChar_tAsBuiltInType			= compSec.language.wcharBuiltin;
							compiler.ForceConformanceInForLoopScope		= compSec.language.forceForLoopConformance;
							compiler.RuntimeTypeInfo						= compSec.language.rtti;
							compiler.UsePrecompiledHeader				= compSec.precompiled.pch;
							compiler.PrecompiledHeaderThrough			= compSec.precompiled.precompiledHeaderThrough;
							compiler.PrecompiledHeaderFile				= compSec.precompiled.precompiledHeaderFile;
							compiler.ExpandAttributedSource				= compSec.outputFiles.expandAttributedSource;
			                compiler.AssemblerOutput						= compSec.outputFiles.asmOutput;
							compiler.AssemblerListingLocation            = compSec.outputFiles.asmListingLocation;
							compiler.ObjectFile							= compSec.outputFiles.objectFileName;
							compiler.ProgramDataBaseFileName				= compSec.outputFiles.pdbFileName;
							compiler.BrowseInformation					= compSec.browseInformation.browseInfo;
							compiler.BrowseInformationFile				= compSec.browseInformation.browseFile;
							compiler.CallingConvention					= compSec.advanced.callingConvention;
							compiler.CompileAs							= compSec.advanced.compileAs;
							compiler.DisableSpecificWarnings				= compSec.advanced.disableSpecificWarnings;
							compiler.ForcedIncludeFiles					= compSec.advanced.forceIncludes;
							compiler.ForcedUsingFiles					= compSec.advanced.forceUsing;
							compiler.ShowIncludes						= compSec.advanced.showIncludes;
							compiler.UndefinePreprocessorDefinitions		= compSec.advanced.undefinePreprocessorDefinitions;
							compiler.UndefineAllPreprocessorDefinitions	= compSec.advanced.undefineAll;
							compiler.AdditionalOptions                    = compSec.advanced.additionalCommandLine;
						}
						if(linker != null)
						{
							LinkerSection linkSec   = platform.linkerSection;
							string outputFileName 	= linkSec.general.outputFileName;
							// A sentinel value means no explicit output name was configured, so
							// one is built from build macros and the project type; with type "dll"
							// the result is "$(OutDir)/$(ProjectName).dll".
							if(outputFileName.Equals(PlatformSection.inheritFromProjectDefaults))
							{
								outputFileName = @"$(OutDir)/$(ProjectName)." + cfg.projectTypeSuffix;
							}
							// Linker values apart from the output file are copied directly from
							// the linker section groups.
							linker.OutputFile									= outputFileName;
							linker.ShowProgress 								= linkSec.general.linkProgress;
			                linker.Version                                      = linkSec.general.version;
							linker.LinkIncremental								= linkSec.general.incrementalLinking;
							linker.SuppressStartupBanner							= linkSec.general.suppressStartupBanner;
							linker.IgnoreImportLibrary							= linkSec.general.ignoreImportLib;
							linker.RegisterOutput								= linkSec.general.registerOutput;
							linker.AdditionalLibraryDirectories					= linkSec.general.additionalDirs;
							linker.AdditionalDependencies						= linkSec.input.additionalDeps;
							linker.IgnoreAllDefaultLibraries							= linkSec.input.ignoreAllDefaultLibs;
							linker.IgnoreDefaultLibraryNames							= linkSec.input.ignoreSpecificLibs;
							linker.ModuleDefinitionFile							= linkSec.input.moduleDefinitionFile;
							linker.AddModuleNamesToAssembly						= linkSec.input.addModuleToAssembly;
							linker.EmbedManagedResourceFile						= linkSec.input.embedResourceFile;
							linker.ForceSymbolReferences							= linkSec.input.forceSymbolReferences;
							linker.DelayLoadDLLs									= linkSec.input.delayLoadedDLLs;
							linker.GenerateDebugInformation						= linkSec.debug.generateDebugInfo;
							linker.ProgramDatabaseFile							= linkSec.debug.pdbFile;
							linker.StripPrivateSymbols							= linkSec.debug.stripPrivateSymbols;
							linker.GenerateMapFile								= linkSec.debug.mapFile;
							linker.MapFileName									= linkSec.debug.mapFileName;
							linker.MapExports									= linkSec.debug.mapExports;
							linker.AssemblyDebug								    = linkSec.debug.debugAssembly;
							linker.SubSystem										= linkSec.system.subsystem;
							linker.HeapReserveSize								= linkSec.system.heapReserve;
							linker.HeapCommitSize								= linkSec.system.heapCommit;
							linker.StackReserveSize								= linkSec.system.stackReserve;
							linker.StackCommitSize								= linkSec.system.stackCommit;
							linker.LargeAddressAware								= linkSec.system.addressAware;
							linker.TerminalServerAware							= linkSec.system.terminalServer;
							linker.SwapRunFromCD									= linkSec.system.swapFromCD;
							linker.SwapRunFromNet								= linkSec.system.swapFromNet;
							linker.OptimizeReferences							= linkSec.optimization.optReferences;
							linker.EnableCOMDATFolding							= linkSec.optimization.optFolding;
							linker.OptimizeForWindows98							= linkSec.optimization.optWin98;
							linker.FunctionOrder									= linkSec.optimization.funcOrder;
							linker.MidlCommandFile								= linkSec.idl.midlCommands;
							linker.IgnoreEmbeddedIDL								= linkSec.idl.ignoreEmbeddedIDL;
							linker.MergedIDLBaseFileName							= linkSec.idl.mergedIDLFile;
							linker.TypeLibraryFile								= linkSec.idl.typeLibrary;
							linker.TypeLibraryResourceID							= linkSec.idl.typeResourceId;
							linker.EntryPointSymbol								= linkSec.advanced.entryPoint;
							linker.ResourceOnlyDLL								= linkSec.advanced.resourceOnlyDll;
							linker.SetChecksum									= linkSec.advanced.setChecksum;
							linker.BaseAddress									= linkSec.advanced.baseAddress;
							linker.FixedBaseAddress								= linkSec.advanced.fixedBaseAddress;
							linker.TurnOffAssemblyGeneration						= linkSec.advanced.turnoffAssemblyGeneration;
							linker.SupportUnloadOfDelayLoadedDLL					= linkSec.advanced.delayLoadedDll;
							linker.ImportLibrary									= linkSec.advanced.importLib;
							linker.MergeSections									= linkSec.advanced.mergeSections;
							linker.TargetMachine									= linkSec.advanced.targetMachine;
						}
						if(librarian != null)
						{
							LibrarianSection libSec   = platform.librarianSection;
							string outputFileName 	    = libSec.general.outputFileName;
							// Same fallback as the linker: with type "lib" the librarian output
							// becomes "$(OutDir)/$(ProjectName).lib".
							if(outputFileName.Equals(PlatformSection.inheritFromProjectDefaults))
							{
								outputFileName = @"$(OutDir)/$(ProjectName)." + cfg.projectTypeSuffix;
							}
							librarian.OutputFile                        = outputFileName;
							librarian.AdditionalDependencies            = libSec.general.additionalDeps;
							librarian.AdditionalLibraryDirectories      = libSec.general.additionalLibDirs;
							librarian.SuppressStartupBanner             = libSec.general.suppressStartupBanner;
							librarian.ModuleDefinitionFile              = libSec.general.moduleDefFileName;
							librarian.IgnoreAllDefaultLibraries         = libSec.general.ignoreAllDefaultLibs;
							librarian.IgnoreDefaultLibraryNames         = libSec.general.ignoreSpecificLib;
							librarian.IgnoreAllDefaultLibraries         = libSec.general.ignoreAllDefaultLibs;
							librarian.ForceSymbolReferences             = libSec.general.forceSymbolRefs;
							librarian.AdditionalOptions                 = libSec.commandLine.additionalOptions;
						}
					}
				}
				// Reached after every configuration is processed, even when some references failed
				// or some configurations had no matching platform group.
				return true;
			}
			return false;
		}
	}
}
