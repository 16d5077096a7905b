/*
 * Typed read-only view of a VB.NET project settings group. The constructor splits the group into
 * one CommonSettings child and one PlatformSection per other subgroup, and each nested Section
 * subclass turns its own keys into strings, booleans or VSLangProj enumeration values. All child
 * objects are built once at construction, and later reads go through the base indexer and getBool.
 * String-to-enum getters compare against exact, case-sensitive text and fall back to a fixed
 * default for any other value, including a missing one.
 */
using System;
using System.Collections;

namespace Dalvelix
{
	public class VBProjectSection : Section
	{
		/// <summary>
		/// Name of the subgroup with project-wide settings; every other subgroup name is treated as
		/// a configuration.
		/// </summary>
		private const string COMMON_PROPERTIES = "common_properties";

		/// <summary>
		/// Maps subgroup name to its PlatformSection; SortedList.Add throws ArgumentException if
		/// the same name is added twice.
		/// </summary>
		private SortedList m_platforms = new SortedList();
		private CommonSettings m_common = null;
		
		// Конструктор
		public VBProjectSection(  Group g )
			: base( g )
		{

			// общие настройки проекта
			m_common = new CommonSettings( g.group( COMMON_PROPERTIES ) );

			// setting's sections for all configurations
			string[] subGroups = g.groups;
			foreach ( string subGroupName in subGroups ) 
			{

				if( subGroupName != COMMON_PROPERTIES ) 
				{
					// Each non-common subgroup, for example debug or release, gets its own
					// PlatformSection stored under its exact name.
					m_platforms.Add( subGroupName, new PlatformSection( g.group( subGroupName ) ) );
				}
			}
		}
		

		// общая конфигурация проекта
		public CommonSettings common
		{
			get{ return m_common; }
		}

		// имя платформы
		public PlatformSection platform( string platformName )
		{
			// The SortedList indexer returns null for an absent key and the default comparison is
			// case-sensitive, so the name must match the group's spelling exactly or the result is
			// null.
			return ( m_platforms[ platformName ] as PlatformSection );
		}
		
		
		/// <summary>
		/// Класс, представляющий общую конфигурацию проекта
		/// </summary>
		public class CommonSettings : Section 
		{

			/// <summary>
			/// Keys read from the common_properties group; the last four name child groups rather
			/// than values.
			/// </summary>
			private const string ASSEMBLY_NAME =		"assembly_name";
			private const string OUTPUT_TYPE =			"output_type";
			private const string STARTUP_OBJECT =		"startup_object";
			private const string DEFAULT_NAMESPACE =	"default_namespace";
			private const string BUILD_GROUP =			"build";
			private const string IMPORTS_GROUP  =		"imports";
			private const string REF_PATH_GROUP =		"reference_path";
			private const string DESIGNER_DEFAULTS_GROUP = "designer_defaults";

			private Build m_build = null;
			private ReferencePath m_ref_path = null;
			private Imports m_imports = null;
			private DesignerDefaults m_designer_defaults = null;

			/// <summary>
			/// All four child sections are created eagerly from their named child groups.
			/// </summary>
			public CommonSettings( Group g ) : base( g )
			{
				m_build = new Build( g.group( BUILD_GROUP ) );
				m_imports = new Imports( g.group( IMPORTS_GROUP ) );
				m_designer_defaults = new DesignerDefaults( g.group( DESIGNER_DEFAULTS_GROUP ) );
				m_ref_path = new ReferencePath( g.group( REF_PATH_GROUP ) );
			}
			
			// имя сборки
			public string assemblyName
			{
				get{ return this[ ASSEMBLY_NAME]; }
			}

			// тип приложения
			public VSLangProj.prjOutputType outputType
			{
				get 
				{
					// Default is a console executable; only the exact texts WindowsApplication and
					// ClassLibrary pick another type, so any other text or a missing value gives
					// Exe.
					VSLangProj.prjOutputType result = VSLangProj.prjOutputType.prjOutputTypeExe; // console

					string outTypeStr = this[ OUTPUT_TYPE ];

					if( outTypeStr == "WindowsApplication" )
						result = VSLangProj.prjOutputType.prjOutputTypeWinExe;
					else if( outTypeStr == "ClassLibrary" )
						result = VSLangProj.prjOutputType.prjOutputTypeLibrary;
					
					return result;
				}
			}

			// пространство имен по умолчанию
			public string defaultNamespace
			{
				get { return this[ DEFAULT_NAMESPACE ];	}
			}

			// имя стартового класса
			public string startupObject
			{
				get{ return this[ STARTUP_OBJECT ]; }
			}

			// настройки сборки
			public Build build
			{
				get{ return m_build; }
			}

			// пути и ссылки на файлы
			public ReferencePath refPath
			{
				get{ return m_ref_path; }
			}

			public DesignerDefaults designerDefaults
			{
				get{ return m_designer_defaults; }
			}

			public Imports imports
			{
				get{ return m_imports; }
			}

			

			
			/// <summary>
			/// Класс, представляющий настройки сборки
			/// </summary>
			public class Build : Section 
			{
				private const string APP_ICON =				"application_icon";
				private const string OPTION_EXPLICIT =		"option_explicit";
				private const string OPTION_STRICT =		"option_strict";
				private const string OPTION_COMPARE =		"option_compare";
				private const string SUPPORTED_RUNTIMES =	"supported_runtimes";

				public Build( Group g ) : base( g )
				{ 
				}

				// имя файла иконки для проекта
				public string appIcon
				{
					get { return this[ APP_ICON ]; }
				}

				// признак option_explicit
				public VSLangProj.prjOptionExplicit optionExplicit
				{
					get { 
						// Whatever getBool reads as true gives Option Explicit On; every other
						// value gives Off.
						bool f = this.getBool( OPTION_EXPLICIT );
						if( f ) return VSLangProj.prjOptionExplicit.prjOptionExplicitOn;
						else return VSLangProj.prjOptionExplicit.prjOptionExplicitOff;
					}
				}

				// option_strict
				public VSLangProj.prjOptionStrict optionStrict
				{
					get {
						bool f = this.getBool( OPTION_STRICT );
						if( f ) return VSLangProj.prjOptionStrict.prjOptionStrictOn;
						else return VSLangProj.prjOptionStrict.prjOptionStrictOff;
					}
				}

				// option_compare
				public VSLangProj.prjCompare optionCompare
				{
					get {
						string f = this[ OPTION_COMPARE ];
						// Only the exact text Binary selects binary comparison; every other value,
						// including an empty one, gives text comparison.
						if( f == "Binary" ) return VSLangProj.prjCompare.prjCompareBinary;
						else return VSLangProj.prjCompare.prjCompareText; // значение по умолчанию
					}
				}
			}

			
			/// <summary>
			/// Класс, представляющий настройки Import
			/// </summary>
			public class Imports : Section 
			{
				private const string NAMESPACE =		"namespace";
				private const string PROJECT_IMPORTS =	"project_imports";

				public Imports( Group g ) : base( g )
				{
				}

				// название пространства имен 
				public string nameSpace
				{
					get { return this[ NAMESPACE ]; }
				}

				// строка с пространствами имен
				public string projectImports
				{
					get { return this[ PROJECT_IMPORTS ]; }
				}
			}

			
			/// <summary>
			/// Класс, представляющий пути и ссылки
			/// </summary>
			public class ReferencePath : Section 
			{
				/// <summary>
				/// Keys in the reference_path group; the reference list itself is read below under
				/// the literal key references.
				/// </summary>
				private const string FOLDER =			"folder";
				private const string REF_PATH =			"ref_path";

				public ReferencePath( Group g ) : base( g )
				{
				}

				// путь к папке проекта
				public string folder
				{
					get { return this[ FOLDER ]; }
				}

				// относительный путь для папки проекта
				public string refPath
				{
					get { return this[ REF_PATH ]; }
				}
				
				// ссылки, используемые проектом
				public string[] references
				{
					get
					{ 
						string r = this[ "references" ];
						// Semicolons split the list, as for C# projects; consecutive separators
						// yield empty entries.
						return r.Split( ';' );
					}
				}
			}

			/// <summary>
			/// Класс, задающий поведение дизайнера по умолчанию при добавлении в проект web-страницы
			/// </summary>
			public class DesignerDefaults : Section
			{
				private const string PAGE_LAYOUT =		"page_layout";
				private const string TARGET_SCHEMA =	"target_schema";
				private const string SCRIPT_LANG =		"client_script_language";
				
				public DesignerDefaults( Group g ) : base( g )
				{
				}

				// расположение элементов на странице
				public VSLangProj.prjHTMLPageLayout pageLayout
				{
					get{
						// Grid layout is used unless the value is exactly Flow.
						VSLangProj.prjHTMLPageLayout res = VSLangProj.prjHTMLPageLayout.prjHTMLPageLayoutGrid;
						string v = this[ PAGE_LAYOUT ];
						if( v == "Flow" ) res = VSLangProj.prjHTMLPageLayout.prjHTMLPageLayoutFlow;
						return res;
					}
				}

				// целевая документная схема
				public VSLangProj.prjTargetSchema targetSchema
				{
					get{
						// The IE 5.0 schema is the default; only the two exact strings below
						// select the IE 3.02 with Navigator 3.0 schema or the Navigator 4.0
						// schema.
						VSLangProj.prjTargetSchema res = VSLangProj.prjTargetSchema.prjTargetSchemaIE50;
						string v = this[ TARGET_SCHEMA ];
						if( v == "InternetExplorer3.02andNetscapeNavigator3.0" ) 
							res = VSLangProj.prjTargetSchema.prjTargetSchemaIE32Nav30;
						else if( v == "NetscapeNavigator4.0" )
							res = VSLangProj.prjTargetSchema.prjTargetSchemaNav40;
						return res;
					}
				}

				// язык клиентских сценариев
				public VSLangProj.prjScriptLanguage clientScriptLang
				{
					get{
						// JScript is used unless the value is exactly VBScript.
						VSLangProj.prjScriptLanguage res = VSLangProj.prjScriptLanguage.prjScriptLanguageJScript;
						string v = this[ SCRIPT_LANG ];
						if( v == "VBScript" )
							res = VSLangProj.prjScriptLanguage.prjScriptLanguageVBScript;
						return res;
					}
				}
			}
		}
		
		
		/// <summary>
		/// Класс, представляющий секцию свойств конфигурации
		/// </summary>
		public class PlatformSection : Section 
		{
			/// <summary>
			/// Child group names inside one configuration group; build here is looked up inside the
			/// configuration group, not in common_properties, and is read by PlatformSection.Build,
			/// a type separate from CommonSettings.Build.
			/// </summary>
			private const string DEBUGGING_GROUP =		"debugging";
			private const string BUILD_GROUP =			"build";
			private const string OPT_GROUP =			"optimizations";
			private const string DEPLOYMENT_GROUP =		"deployment";
			
			private Optimizations m_optimizations = null;
			private Build m_build = null;
			private Deployment m_deployment = null;
			private Debugging m_debugging = null;

			// Конструктор
			public PlatformSection( Group g ) : base( g )
			{
				// режим отладки
				m_debugging = new Debugging( g.group( DEBUGGING_GROUP ) );
				
				// опции сборки
				m_build = new Build( g.group( BUILD_GROUP ) ); 

				// опции оптимизации
				m_optimizations = new Optimizations( g.group( OPT_GROUP ) );

				// опции развертывания
				m_deployment = new Deployment( g.group( DEPLOYMENT_GROUP ) );
			}

			// режим отладки
			public Debugging debugging
			{
				get { return m_debugging; }
			}

			// настройки сборки
			public Build build
			{
				get { return m_build; }
			}

			// настройки оптимизации
			public Optimizations optimizations
			{
				get { return m_optimizations; }
			}

			// настройки развертывания
			public Deployment deployment
			{
				get { return m_deployment; }
			}

			// описание класса Debugging
			public class Debugging : Section 
			{
				/// <summary>
				/// Keys in a configuration's debugging group; the comment on each getter below
				/// names the configuration property the builder sets from it.
				/// </summary>
				private const string ENABLE_ASP_DEBUGGING =			"enable_asp_debugging";
				private const string ENABLE_ASP_NET_DEBUGGING =		"enable_aspdotnet_debugging";
				private const string ENABLE_UNMANAGED_DEBUGGING =	"unmanaged_code_debugging";
				private const string ENABLE_SQL_DEBUGGING =			"sql_server_debugging";
				private const string START_ACTION =					"start_action";
				private const string START_APPLICATION =			"start_external_program";
				private const string START_PAGE =					"start_url";
				private const string COMMAND_LINE_ARGS =			"command_line_args";
				private const string WORKING_DIRECTORY =			"working_directory";
				private const string ENABLE_REMOTE_DEBUGGING =		"use_remote_machine";
				private const string REMOTE_DEBUG_MACHINE =			"remote_machine_name";

				public Debugging( Group g ) : base( g )
				{	
				}

				// EnableASPDebugging
				public bool enableAspDebugging
				{
					get { return this.getBool( ENABLE_ASP_DEBUGGING ); }
				}
				
				// EnableASPXDebugging
				public bool enableAspNetDebugging
				{
					get { return this.getBool( ENABLE_ASP_NET_DEBUGGING ); }
				}
				
				// EnableUnmanagedDebugging
				public bool enableUnmanagedDebugging
				{
					get { return this.getBool( ENABLE_UNMANAGED_DEBUGGING ); }
				}
				
				// EnableSQLServerDebugging
				public bool enableSqlDebugging
				{
					get { return this.getBool( ENABLE_SQL_DEBUGGING ); }
				}

				// StartAction
				public VSLangProj.prjStartAction startAction
				{
					get
					{
						string act = this[ START_ACTION ];
						// Only the exact text StartOtherOtherProgram selects an external program;
						// anything else, including a missing value, starts the project itself.
						if( act == "StartOtherOtherProgram" )
							return VSLangProj.prjStartAction.prjStartActionProgram; 
						return VSLangProj.prjStartAction.prjStartActionProject;
					}
				}

				// StartProgram
				public string startApplication
				{	
					get{ return this[ START_APPLICATION ]; }
				}
				
				// StartPage
				public string startPage
				{
					get{ return this[ START_PAGE ]; }
				}

				// StartArguments
				public string commandLineArgs
				{
					get{ return this[ COMMAND_LINE_ARGS ]; }
				}
				
				// StartWorkingDirectory
				public string workingDir
				{
					get { return this[ WORKING_DIRECTORY ]; }
				}

				// RemoteDebugEnabled
				public bool enableRemoteDebugging
				{
					get{ return this.getBool( ENABLE_REMOTE_DEBUGGING ); }
				}
				
				// RemoteDebugMachine
				public string remoteDebugMachine
				{
					get{ return this[ REMOTE_DEBUG_MACHINE ]; }
				}
			}
			

			public class Optimizations : Section 
			{
				private const string OPTIMIZE_CODE =			"enable_optimizations";
				private const string INCREMENTAL_BUILD =		"enable_incr_build";
				private const string REMOVE_CHECK_FOR_OVERFLOW = "remove_int_overflow_check";

				public Optimizations( Group g ) : base( g )
				{
				}

				// IncrementalBuild
				public bool incrementalBuild
				{
					get { return this.getBool( INCREMENTAL_BUILD ); }
				}

				// Optimize
				public bool optimizeCode
				{
					get { return this.getBool( OPTIMIZE_CODE ); }
				}

				// CheckForOverflowUnderflow
				public bool removeCheckForOverflow
				{
					// Returns the stored removal flag unchanged; the builder inverts it when
					// setting CheckForOverflowUnderflow.
					get { return this.getBool( REMOVE_CHECK_FOR_OVERFLOW ); }
				}	
			}
			

			/// <summary>
			/// Описывает секцию настроек сборки
			/// </summary>
			public class Build : Section 
			{
				private const string OUTPUT_PATH =				"output_path";
				private const string GENERATE_DEBUG_INFO =		"generate_debug_info";
				private const string WARNINGS_AS_ERRORS =		"warnings_as_errors";
				private const string CUSTOM_CONSTANTS =			"custom_constants";
				private const string WARNING_LEVEL =			"enable_build_warnings";


				public Build( Group g ) : base( g )
				{
				}

				// DefineConstants 
				public string conditionalCompilationConstants
				{
					get { return this[ CUSTOM_CONSTANTS ]; }
				}
			
				// WarningLevel
				public VSLangProj.prjWarningLevel warningLevel
				{
					get 
					{
						// The enable_build_warnings key is read as a boolean: on gives level 4,
						// off gives level 0, and levels 1 to 3 cannot be chosen.
						VSLangProj.prjWarningLevel res = VSLangProj.prjWarningLevel.prjWarningLevel4;
						bool f = getBool( WARNING_LEVEL );
						if( !f ) res = VSLangProj.prjWarningLevel.prjWarningLevel0;

						return res;
					}
				}
				
				// TreatWarningsAsErrors
				public bool warningsAsErrors  
				{
					get { return getBool( WARNINGS_AS_ERRORS ); }
				}
				
				// OutputPath 
				public string outputPath
				{
					get { return this[ OUTPUT_PATH ]; }
				}
				
				// DebugSymbols
				public bool generateDebugInfo
				{
					get { return getBool( GENERATE_DEBUG_INFO ); }
				}
			}

			
			// описывает секцию настроек развертывания
			public class Deployment : Section 
			{
				/// <summary>
				/// Only key of the deployment group; the builder copies it to
				/// ConfigurationOverrideFile.
				/// </summary>
				private const string OVERRIDE_FILE = "override_file";
	
				public Deployment( Group g ) : base( g )
				{
				}
				
				// имя файла конфигурации приложения (override)
				public string overrideFile 
				{
					get { return this[ OVERRIDE_FILE ]; }
				}
			}
		}
	}
}
