/*
 * Wraps the librarian settings of a Group as two nested sections, each built from a named subgroup
 * of the Group passed in. Every property reads and writes one entry of its section through the
 * base Section indexer or its getBool/setBool helpers, keyed by the constant strings declared in
 * each class. Only outputFileName alters what it returns, substituting
 * PlatformSection.inheritFromProjectDefaults when nothing is stored.
 */
namespace Dalvelix
{
    /// <summary>
    /// Summary description for LibrarianSection.
    /// </summary>
    public class LibrarianSection : Section
    {
        //internal test variables
        private const string GENERAL_SECTION = "general";
        /// <summary>
        /// These constants are the subgroup names looked up in the librarian group, so they must
        /// match the names used where the group was filled.
        /// </summary>
        private const string CMDLINE_SECTION = "command_line";

        // class members
        GeneralSection m_general;
        CommandLineSection m_commandLine;


		public LibrarianSection(Dalvelix.Group g) : base(g)
		{
            // With a null group neither child section is created, so general and commandLine both
            // return null and callers must check before using them.
            if (g != null)
            {
                // initialize all the sections
                m_general = new GeneralSection( g.group(GENERAL_SECTION));
                m_commandLine = new CommandLineSection(g.group(CMDLINE_SECTION));
            }
		}

        // public methods
        //-----------------------------------------------------------------------
        public GeneralSection general
        { get { return m_general; } }

        /// <summary>
        /// Like general, this is null when the section was built from a null group.
        /// </summary>
        public CommandLineSection commandLine
        { get { return m_commandLine; } }

        /// <summary>
        /// General section describing librarian.
        /// </summary>
        public class GeneralSection : Section
        {
            //internal test variables
            private const string OUTPUT_FILE = "output_file";
            /// <summary>
            /// Each constant is the key of one stored entry, so changing its text makes the
            /// property read and write a different entry.
            /// </summary>
            private const string ADDITIONAL_DEPS = "additional_dependencies";
            private const string ADDITIONAL_LIB_DIRS = "additional_library_dirs";
            private const string SUPPRESS_STARTUP_BANNER = "suppress_startup_banner";
            private const string MODULE_DEF_FILE_NAME = "module_definition_file_name";
            private const string IGNORE_ALL_DEFAULT_LIBS = "ignore_all_default_libs";
            private const string IGNORE_SPECIFIC_LIB = "ignore_specific_lib";
            private const string EXPORT_NAMED_FUNCTIONS = "export_named_functions";
            private const string FORCE_SYMBOL_REFS = "force_symbol_refs";

	        public GeneralSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            /// Name of output file.
            public string outputFileName
            {
                get
                {
                    string answer = this[OUTPUT_FILE]; 
                    // An empty stored value means no output name was set, so the placeholder is
                    // returned instead. For example, a stored "" gives "<inherit from project
                    // defaults>", while a stored "out.lib" gives "out.lib".
                    if (answer.Length == 0)
                    {
                        return Dalvelix.PlatformSection.inheritFromProjectDefaults; 
                    }
                    else
                    {
                        return this[OUTPUT_FILE];
                    }
                    
                }
                set
                {
                    // The value is stored unchanged, so writing the placeholder text stores it
                    // literally, and the getter then returns it the same way it would return a
                    // real file name.
                    this[OUTPUT_FILE] = value;
                }
            }

            //-----------------------------------------------------------------------
            /// Name of additional dependencies.
            public string additionalDeps
            {
                // Unlike outputFileName, this getter returns the stored text with no substitution
                // for an empty value, as do the other string properties here.
                get { return this[ADDITIONAL_DEPS]; }
                set { this[ADDITIONAL_DEPS] = value; }
            }

            //-----------------------------------------------------------------------
            /// Name of additional lib dirs
            public string additionalLibDirs
            {
                get { return this[ADDITIONAL_LIB_DIRS]; }
                set { this[ADDITIONAL_LIB_DIRS] = value; }
            }
            //-----------------------------------------------------------------------
            /// Suppress startup banner.
            public bool suppressStartupBanner
            {
                // Boolean settings go through getBool and setBool instead of the string indexer,
                // so the stored form of true and false is decided by Section.
                get { return this.getBool(SUPPRESS_STARTUP_BANNER); }
                set { this.setBool(SUPPRESS_STARTUP_BANNER, value); }
            }
            //-----------------------------------------------------------------------
            /// Name of module definition file
            public string moduleDefFileName
            {
                get { return this[MODULE_DEF_FILE_NAME]; }
                set { this[MODULE_DEF_FILE_NAME] = value; }
            }

            //-----------------------------------------------------------------------

            /// Ignore all default libaries in linking
            public bool ignoreAllDefaultLibs
            {
                get { return this.getBool(IGNORE_ALL_DEFAULT_LIBS); }
                set { this.setBool(IGNORE_ALL_DEFAULT_LIBS, value); }
            }
            //-----------------------------------------------------------------------
            /// Ignore the file with this name in linking.  Set to "Nothing" if don't want this
            public string ignoreSpecificLib
            {
                get { return this[IGNORE_SPECIFIC_LIB]; }
                set { this[IGNORE_SPECIFIC_LIB] = value; }
            }
            //-----------------------------------------------------------------------
            public string exportNamedFunctions
            {
                get { return this[EXPORT_NAMED_FUNCTIONS]; }
                set { this[EXPORT_NAMED_FUNCTIONS] = value; }
            }
            //-----------------------------------------------------------------------
            public string forceSymbolRefs
            {
                get { return this[FORCE_SYMBOL_REFS]; }
                set { this[FORCE_SYMBOL_REFS] = value; }
            }
            //-----------------------------------------------------------------------
   
        }

        /// <summary>
        /// Describes the commandLine section.
        /// </summary> 
        public class CommandLineSection : Section
        {
            //internal test variables
            private const string ADDITIONAL_OPTIONS = "additional_options";

	        /// <summary>
	        /// This section holds a single entry, the extra options text.
	        /// </summary>
	        public CommandLineSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            /// <summary>
            /// Additional command line to pass to the compiler.
            /// </summary> 
            ///
            public string additionalOptions
            {
                // The text is returned exactly as stored, so an empty value means no extra
                // options.
                get { return this[ADDITIONAL_OPTIONS]; }
                set { this[ADDITIONAL_OPTIONS] = value; }
            }
        }
    }
}
