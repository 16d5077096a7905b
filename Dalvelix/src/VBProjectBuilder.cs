/*
 * Project builder for VB.NET projects, driven through the Visual Studio automation object held in
 * m_appObject. createEmptyProject creates a project from a wizard file under the Studio install
 * folder and then finds it by name. setSettings copies values from a VBProjectSection onto
 * project-wide properties, onto each build configuration and into the reference list. addFile adds
 * a source file and marks it as a form when a .resx file with the same base name lies beside it.
 */
using System;
using EnvDTE;
using System.IO;

namespace Dalvelix
{
	public class VBProjectBuilder : IProjectBuilder
	{
		private _DTE m_appObject = null;

		// Конструктор
		public VBProjectBuilder( _DTE appObject )
		{
			m_appObject = appObject;
		}


		public override void addFile( Project prj, string fileToAdd )
		{
			Tracer.debug( "Add file to VB.NET project. File:" + fileToAdd );

			// Only VB projects take the file, and a .resx path is not added by this method; in
			// both other cases the call only writes the trace line.
			if (VsProjectHelper.isVBProject(prj) && Path.GetExtension(fileToAdd) != ".resx") 
			{
				ProjectItem vbFile = prj.ProjectItems.AddFromFile( fileToAdd );
				// For example C:\p\Form1.vb gives C:\p\Form1.resx; the extension is passed without
				// a dot and ChangeExtension supplies it.
				string resFile = System.IO.Path.ChangeExtension( fileToAdd, "resx" );
				if (File.Exists(resFile))
				{
					Properties fileProperties = vbFile.Properties;
					
					// добавить свойство "Subtype" - форма
					Property subType = fileProperties.Item( "SubType" );
					// A companion .resx marks the file as a form, so its SubType property is set
					// to Form.
					subType.Value = "Form";
				}
			}
		}

		// Создать пустой проект
		public override Project createEmptyProject( string projectName, string projectDir )
		{
			Tracer.debug( "Creating VB.NET empty project" );

			// проверить, не существует ли папка проекта на диске
			if( Directory.Exists( projectDir ) ) return null;

			// вычислить путь к пустому проекту
			string studioInstallDir = StudioEnvironment.getVisualStudioInstallPath( m_appObject );
			// The wizard file is looked for two folders above the install path reported for this
			// Studio instance.
			string projectPath = Path.Combine( studioInstallDir, "../../vb7/VBProjects/DalvelixEmptyProject.vsz" );

			// проверить, существует ли пустой проект в установленых шаблонах
			if( !File.Exists( projectPath ) ) 
			{
				// если нет, то можно отменить создание проекта
				Tracer.debug( "Dalvelix wizard file doesn't exist. Path:"+projectPath );
				// An existing target folder and a missing wizard file both return null before
				// anything is created, so callers must check the result.
				return null;
			}

			// создать проект на базе пустого
			m_appObject.Solution.AddFromTemplate( projectPath, projectDir,
				projectName, false );

			// вернуть его в качестве результата работы
			return VsSolutionHelper.getProjectByName( m_appObject.Solution, projectName );
		}

		// Применить настройки
		public override bool setSettings( Project prj, Section configSection )
		{
			Tracer.debug( "Set settings VB.NET project." );

			// as gives null for any other Section subtype, which becomes a false result instead of
			// an exception.
			VBProjectSection sect = configSection as VBProjectSection;

			// если это не секция настроек для VB.NET, то ничего не делать
			if( sect == null ) return false;

			Tracer.debug( "Section to VBProjectSection cast was successful" );

			try
			{
				// установка свойств проекта
				VSLangProj.ProjectProperties prjProps = new CSharpProjectPropertiesWrapper( prj.Properties );
				
				if( prjProps != null ) 
				{
					Tracer.debug( "Set common properties for VB.NET project" );

					// установка общих свойств проекта
					prjProps.OutputType = sect.common.outputType;
					prjProps.StartupObject = sect.common.startupObject;
					prjProps.DefaultHTMLPageLayout = sect.common.designerDefaults.pageLayout;
					prjProps.DefaultTargetSchema = sect.common.designerDefaults.targetSchema;
					prjProps.DefaultClientScript = sect.common.designerDefaults.clientScriptLang;
					prjProps.OptionExplicit = sect.common.build.optionExplicit;
					prjProps.OptionStrict = sect.common.build.optionStrict;
					prjProps.OptionCompare = sect.common.build.optionCompare;
					prjProps.ApplicationIcon = sect.common.build.appIcon;
				}

				// установка свойств конфигурации
				foreach ( EnvDTE.Configuration cfg in prj.ConfigurationManager ) 
				{
					EnvDTE.Properties cfgProps = cfg.Properties;

					VSLangProj.ProjectConfigurationProperties cfgPrjProps = new CSharpConfigurationPropertiesWrapper( cfgProps );
					// Configuration names are lowercased before lookup, so a configuration named
					// Debug reads the group keyed debug; with no matching group that configuration
					// keeps its current values.
					VBProjectSection.PlatformSection platSect = sect.platform( cfg.ConfigurationName.ToLower() );
					
					if( platSect != null ) 
					{
						cfgPrjProps.ConfigurationOverrideFile = platSect.deployment.overrideFile;
						// The section stores a removal flag, so the value is inverted:
						// remove_int_overflow_check true turns overflow checking off.
						cfgPrjProps.CheckForOverflowUnderflow = !platSect.optimizations.removeCheckForOverflow;
						cfgPrjProps.DebugSymbols = platSect.build.generateDebugInfo;
						cfgPrjProps.DefineConstants = platSect.build.conditionalCompilationConstants;
						cfgPrjProps.EnableASPDebugging = platSect.debugging.enableAspDebugging;
						cfgPrjProps.EnableASPXDebugging = platSect.debugging.enableAspNetDebugging;
						cfgPrjProps.EnableSQLServerDebugging = platSect.debugging.enableSqlDebugging;
						cfgPrjProps.EnableUnmanagedDebugging = platSect.debugging.enableUnmanagedDebugging;
						cfgPrjProps.IncrementalBuild = platSect.optimizations.incrementalBuild;
						cfgPrjProps.Optimize = platSect.optimizations.optimizeCode;
						cfgPrjProps.OutputPath = platSect.build.outputPath;
						cfgPrjProps.RemoteDebugEnabled = platSect.debugging.enableRemoteDebugging;
						cfgPrjProps.RemoteDebugMachine = platSect.debugging.remoteDebugMachine;
						cfgPrjProps.StartAction = platSect.debugging.startAction;
						cfgPrjProps.StartArguments = platSect.debugging.commandLineArgs;
						cfgPrjProps.StartPage = platSect.debugging.startPage;
						cfgPrjProps.StartProgram = platSect.debugging.startApplication;
						cfgPrjProps.StartWorkingDirectory = platSect.debugging.workingDir;
						cfgPrjProps.TreatWarningsAsErrors = platSect.build.warningsAsErrors;
						cfgPrjProps.WarningLevel = platSect.build.warningLevel;						
					}
				}
				
				// Добавить ссылки
				VSLangProj.VSProject prjVSProject = VsProjectHelper.toVBProject( prj );
				string[] references = sect.common.refPath.references;
				foreach ( string path in references ) 
				{
					try 
					{
						// Each reference is trimmed and added in its own try, so one bad path is
						// traced as an error and the remaining ones are still added.
						prjVSProject.References.Add( path.Trim() );
					} 
					catch 
					{
						Tracer.error( "Can not add reference:" + path );
					}
				}
			}
			catch( Exception exc ) 
			{
				// Any other failure skips the remaining steps, is reported through VsUIHelper and
				// yields false; properties already set stay applied.
				VsUIHelper.exception( exc, "VBProjectBuilder.setSettings" );
				return false;
			}
			
			return true;
		}
	}
}
