/*
 * Maps the linker part of a project configuration onto typed properties over a Dalvelix.Group.
 * LinkerSection takes a group, asks it for seven named child groups, and wraps each one in a
 * nested Section subclass that it exposes through read-only properties. Each nested class turns
 * one key in its child group into a property. Strings pass through the Section indexer, flags go
 * through getBool and setBool, integers are written with ToString and read with int.Parse, and
 * enum values are translated to and from fixed words by chains of exact Equals tests. The nested
 * classes hold no fields besides constants, so every read and write goes straight through to the
 * underlying group.
 */
using System;

namespace Dalvelix
{
    /// <summary>
    /// Describes the linker section.
    /// </summary>
    public class LinkerSection : Section
    {
        //internal test variables
        private const string GENERAL_SECTION = "general";
        /// <summary>
        /// Child group names passed to g.group in the constructor. Each text is the lookup key, so
        /// changing a value here moves where that sub-section's settings are read and written.
        /// </summary>
        private const string INPUT_SECTION = "input";
        private const string DEBUGGING_SECTION = "debugging";
        private const string SYSTEM_SECTION = "system";
        private const string OPTIMIZATION_SECTION = "optimization";
        private const string EMBED_IDL_SECTION = "emded_dll";
        private const string ADVANCED_SECTION = "advanced";

        // class membes
        GeneralSection m_general;
        /// <summary>
        /// Assigned only in the constructor and never replaced afterwards, so each property returns
        /// the same wrapper object on every call.
        /// </summary>
        InputSection m_input;
        DebuggingSection m_debug;  
        SystemSection m_system;
        OptimizationSection m_optimization;
        EmbedIDLSection m_idl;
        AdvancedSection m_advanced;

        // c'tor
		public LinkerSection(Dalvelix.Group g) : base(g)
		{
            // With a null group every sub-section property below returns null, so callers must
            // check before reaching into one.
            if (g != null)
            {
                // initialize all the sections
                m_general = new GeneralSection(g.group(GENERAL_SECTION));     
                // Each sub-section gets its own child group, so keys such as "import_lib" can
                // appear in more than one sub-section without clashing.
                m_input = new InputSection(g.group(INPUT_SECTION));
                // The order of these constructions does not matter, because each wrapper reads
                // only its own child group and none refers to another.
                m_debug = new DebuggingSection(g.group(DEBUGGING_SECTION));
                m_system = new SystemSection(g.group(SYSTEM_SECTION));
                m_optimization = new OptimizationSection(g.group(OPTIMIZATION_SECTION));   
                // The group key text is used exactly as written in EMBED_IDL_SECTION, so stored
                // settings must use that same spelling.
                m_idl = new EmbedIDLSection(g.group(EMBED_IDL_SECTION));
                m_advanced = new AdvancedSection(g.group(ADVANCED_SECTION));
            }
		}

        // methods
        //-----------------------------------------------------------------------
        public GeneralSection general
        { get { return m_general; } }

        /// <summary>
        /// The sub-section properties have getters only. The wrappers cannot be swapped from
        /// outside, but their own setters still write through to the group.
        /// </summary>
        public InputSection input
        { get { return m_input; } }

        public DebuggingSection debug
        { get { return m_debug; } }

        /// <summary>
        /// Returns the wrapper for the "system" child group, which holds the subsystem, the heap
        /// and stack sizes, and the swap flags.
        /// </summary>
        public SystemSection system
        { get { return m_system; } }

        public OptimizationSection optimization
        { get { return m_optimization; } }

        public EmbedIDLSection idl
        { get { return m_idl; } }

        public AdvancedSection advanced
        { get { return m_advanced; } }

        //-----------------------------------------------------------------------

        #region Linker Subsections
        //-----------------------------------------------------------------------
        public class GeneralSection : Section
        {
            // class members
            //internal test variables
            private const string OUTPUT_FILE = "output_file";
            /// <summary>
            /// Keys inside the "general" child group. They are the texts that reach the group, so
            /// renaming a constant is harmless but changing its text is not.
            /// </summary>
            private const string SHOW_PROGRESS = "show_progress";
            private const string VERSION = "version";
            private const string INC_LINK = "inc_link";
            private const string SUPPRESS_STARTUP_BANNER = "suppress_startup_banner";
            /// <summary>
            /// Same key text as AdvancedSection's IMPORT_LIB. Here it holds a flag read by getBool,
            /// while there it holds a plain string.
            /// </summary>
            private const string IMPORT_LIB = "import_lib";
            private const string REGISTER_OUTPUT = "register_output";
            private const string ADDITIONAL_DIRS = "additional_dirs";
            /// <summary>
            /// Stored words for linkProgress. The getter tests only ALL_PROGRESS and SOME_PROGRESS,
            /// so NOT_SET is written by the setter but read back through the getter's final
            /// fallback.
            /// </summary>
            private const string NOT_SET = "NotSet";
            private const string ALL_PROGRESS = "AllProgress";
            private const string SOME_PROGRESS = "SomeProgress";

            // c'tor
	        public GeneralSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            /// Output file name
            public string outputFileName
            {
                // An empty stored name reads back as the shared placeholder from PlatformSection,
                // so callers never see an empty output name.
                get
                {
                    // The stored value must be non-null here, since Length is called on it
                    // directly.
                    string answer = this[OUTPUT_FILE]; 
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
                    // No check is applied, so storing the placeholder text itself saves that
                    // literal text into the group.
                    this[OUTPUT_FILE] = value;
                }
            }

            /// Show link progress
            public Microsoft.VisualStudio.VCProjectEngine.linkProgressOption linkProgress
            {
                // Matching is exact and case-sensitive. Any text other than the two progress
                // names, including "NotSet" or empty text, reads back as linkProgressNotSet.
                get
                {
                    string show_progress = this[SHOW_PROGRESS];
                    // String.Equals(string) compares ordinally, so for example "allprogress" or
                    // "AllProgress " with a trailing space does not match.
                    if (show_progress.Equals(ALL_PROGRESS))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkProgressOption.linkProgressAll;
                    }
                    else if (show_progress.Equals(SOME_PROGRESS))
                    {
                        // SOME_PROGRESS pairs with linkProgressLibs, so the stored word and the
                        // enum name differ. Keep this branch and the matching setter branch paired
                        // if either one changes.
                        return Microsoft.VisualStudio.VCProjectEngine.linkProgressOption.linkProgressLibs;
                    }
                    else
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkProgressOption.linkProgressNotSet;
                    }
                }
                // Any enum value not tested below is stored as empty text, which the getter then
                // reads back as linkProgressNotSet.
                set
                {
                    // Three independent if tests follow rather than else-if. Whichever test
                    // matches last decides the text, and the value starts as empty text.
                    string show_progress_string = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkProgressOption.linkProgressAll)
                    {
                        show_progress_string = ALL_PROGRESS;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkProgressOption.linkProgressLibs)
                    {
                        show_progress_string = SOME_PROGRESS;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkProgressOption.linkProgressNotSet)
                    {
                        show_progress_string = NOT_SET;
                    }
                    // The write happens once, after all the tests, so the key is overwritten on
                    // every set, including when no test matched.
                    this[SHOW_PROGRESS] = show_progress_string;
                }
            }

            /// Linker Version string
            public string version
            {
                get
                {
                    // Returned exactly as stored, with no default, trimming or conversion.
                    return this[VERSION];
                }
                set
                {
                    this[VERSION] = value;
                }
            }

            /// Incremental linking controller
            public Microsoft.VisualStudio.VCProjectEngine.linkIncrementalType incrementalLinking
            {
                // Only the exact text "Yes" or "No" is recognised. "Default", empty text and
                // anything else read back as linkIncrementalDefault.
                get
                {
                    // Must be non-null, because Equals is called on it directly.
                    string inc_link = this[INC_LINK];
                    if (inc_link.Equals("Yes"))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkIncrementalType.linkIncrementalYes;
                    }
                    else if (inc_link.Equals("No"))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkIncrementalType.linkIncrementalNo;
                    }
                    else
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkIncrementalType.linkIncrementalDefault;
                    }
                }
                // The written texts are the ones the getter accepts, so each of the three values
                // survives a write followed by a read.
                set
                {
                    string inc_link = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkIncrementalType.linkIncrementalDefault)
                    {
                        // "Default" has no branch of its own in the getter. It reaches
                        // linkIncrementalDefault only through the getter's final else.
                        inc_link = "Default";
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkIncrementalType.linkIncrementalYes)
                    {
                        inc_link = "Yes";
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkIncrementalType.linkIncrementalNo)
                    {
                        inc_link = "No";
                    }
                    // The key is written on every set, even when the value matched none of the
                    // three tests and inc_link is still empty.
                    this[INC_LINK] = inc_link;
                }
            }

            /// Suppress Startup Banner
            public bool suppressStartupBanner
            {
                // getBool and setBool, inherited from Section, decide how the flag is stored under
                // this key. The property adds no conversion of its own.
                get { return this.getBool(SUPPRESS_STARTUP_BANNER); }
                set { this.setBool(SUPPRESS_STARTUP_BANNER, value); }
            }

            /// Ignore Import Library
            public bool ignoreImportLib
            {
                // Reads the "general" group's "import_lib" key as a flag. It is a separate value
                // from AdvancedSection.importLib, which reads the same key text from the
                // "advanced" group as a string.
                get { return this.getBool(IMPORT_LIB); }
                set { this.setBool(IMPORT_LIB, value); }
            }

            /// Register Output
            public bool registerOutput
            {
                // Flag stored under REGISTER_OUTPUT through the same getBool and setBool pair as
                // the other general flags.
                get { return this.getBool(REGISTER_OUTPUT); }
                set { this.setBool(REGISTER_OUTPUT, value); }
            }

            /// Additional Library Dirs
            public string additionalDirs
            {
                // The directories are kept as one string. Any separator between them is left to
                // the caller to supply and split.
                get { return this[ADDITIONAL_DIRS]; }
                set { this[ADDITIONAL_DIRS] = value; }
            }
        }


        //-----------------------------------------------------------------------
        public class InputSection : Section
        {
            // class members
            //internal test variables
            private const string ADDITIONAL_DEPS = "additional_deps";
            /// <summary>
            /// The stored key text is "ignore_all_default_libs". Only that text, not the constant's
            /// name, has to match existing settings.
            /// </summary>
            private const string IGNORE_ALL_DEFAULTS_LIBS = "ignore_all_default_libs";
            private const string IGNORE_SPECIFIC_LIB = "ignore_specific_lib";
            private const string MODULE_DEF_FILE = "module_def_file";
            private const string ADD_MODULE_TO_ASSEMBLY = "add_module_to_assembly";
            private const string EMBED_RESOURCE = "embed_resource";
            private const string FORCE_SYMBOL_REF = "force_symbol_ref";
            /// <summary>
            /// A list string kept under "delay_loaded_dlls". It is distinct from AdvancedSection's
            /// "delay_loaded" flag, which lives in another child group.
            /// </summary>
            private const string DELAY_LOADED_DLLS = "delay_loaded_dlls";

            // c'tor
	        public InputSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            // Additional Dependencies
            public string additionalDeps
            {
                // Dependencies are kept as one string, with no splitting or validation of the
                // entries.
                get { return this[ADDITIONAL_DEPS]; }
                set { this[ADDITIONAL_DEPS] = value; }
            }

            // Ignore All Default libs
            public bool ignoreAllDefaultLibs
            {
                // A flag, whereas ignoreSpecificLibs below is text. Setting one does not change
                // the other.
                get { return this.getBool(IGNORE_ALL_DEFAULTS_LIBS); }
                set { this.setBool(IGNORE_ALL_DEFAULTS_LIBS, value); }
            }

            // Ignore Specific libs
            public string ignoreSpecificLibs
            {
                // Library names are stored as one string exactly as given.
                get { return this[IGNORE_SPECIFIC_LIB]; }
                set { this[IGNORE_SPECIFIC_LIB] = value; }
            }

            // Module Definition File
            public string moduleDefinitionFile
            {
                // The file path is passed through unchanged, and no check is made that the file
                // exists.
                get { return this[MODULE_DEF_FILE]; }
                set { this[MODULE_DEF_FILE] = value; }
            }

            // Add Module to Assembly
            public string addModuleToAssembly
            {
                // Stored and returned as raw text with no parsing.
                get { return this[ADD_MODULE_TO_ASSEMBLY]; }
                set { this[ADD_MODULE_TO_ASSEMBLY] = value; }
            }

            // Embed Managed Resource File
            public string embedResourceFile
            {
                // Stored and returned as raw text with no parsing.
                get { return this[EMBED_RESOURCE]; }
                set { this[EMBED_RESOURCE] = value; }
            }

            // Forced Symbol References
            public string forceSymbolReferences
            {
                // Symbol names are kept as one unparsed string.
                get { return this[FORCE_SYMBOL_REF]; }
                set { this[FORCE_SYMBOL_REF] = value; }
            }

            // Delay Loaded Dlls
            public string delayLoadedDLLs
            {
                // Passed through unchanged, like the other list-style text properties in this
                // section.
                get { return this[DELAY_LOADED_DLLS]; }
                set { this[DELAY_LOADED_DLLS] = value; }
            }
        }

        //-----------------------------------------------------------------------
        public class DebuggingSection : Section
        {
            // class members
            //internal test variables
            private const string GENERATE_DEBUG_INFO = "generate_debug_info";
            /// <summary>
            /// Keys inside the "debugging" child group. MAP_FILE and MAP_FILE_NAME are separate
            /// keys, so the flag and the name are stored independently.
            /// </summary>
            private const string PDB_FILE = "pdb_file";
            private const string STRIP_PRIVATE_SYMBOLS = "strip_private_symbols";
            private const string MAP_FILE = "map_file";
            private const string MAP_FILE_NAME = "map_file_name";
            private const string MAP_EXPORTS = "map_exports";
            private const string MAP_LINES = "map_lines";
            private const string DEBUG_ASSEMBLY = "debug_assembly";
            /// <summary>
            /// RUNTIME_TRACKING pairs with linkAssemblyDebugFull, and the getter tests it first.
            /// </summary>
            private const string RUNTIME_TRACKING = "RuntimeTracking";
            /// <summary>
            /// NO_RUNTIME_TRACKING pairs with linkAssemblyDebugDisable. The stored word names the
            /// tracking state rather than the enum member.
            /// </summary>
            private const string NO_RUNTIME_TRACKING = "NoRuntimeTracking";
            private const string NO_DEBUGGABLE = "NoDebuggableAttributeEmited";

            // c'tor
	        public DebuggingSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            // generate debug info
            public bool generateDebugInfo
            {
                // Flag under "generate_debug_info". Nothing here ties it to pdbFile, so a name can
                // be stored while this flag is false.
                get { return this.getBool(GENERATE_DEBUG_INFO); }
                set { this.setBool(GENERATE_DEBUG_INFO, value); }
            }

            // Program Data Base File Name
            public string pdbFile
            {
                // The database file name is text passed through unchanged.
                get { return this[PDB_FILE]; }
                set { this[PDB_FILE] = value; }
            }

            // Strip Private Symbols
            public string stripPrivateSymbols
            {
                // Kept as text rather than a flag, so whatever string is set is read back
                // unchanged.
                get { return this[STRIP_PRIVATE_SYMBOLS]; }
                set { this[STRIP_PRIVATE_SYMBOLS] = value; }
            }

            // Generate Mapfile
            public bool mapFile
            {
                // The flag is independent of mapFileName. Setting a name does not turn this flag
                // on.
                get { return this.getBool(MAP_FILE); }
                set { this.setBool(MAP_FILE, value); }
            }

            // Map File Name
            public string mapFileName
            {
                // The name is passed through unchanged, with no check against mapFile.
                get { return this[MAP_FILE_NAME]; }
                set { this[MAP_FILE_NAME] = value; }
            }

            // Map Exports
            public bool mapExports
            {
                // Flag under "map_exports", independent of mapFile.
                get { return this.getBool(MAP_EXPORTS); }
                set { this.setBool(MAP_EXPORTS, value); }
            }

            // Map Lines
            public bool mapLines
            {
                // Flag under "map_lines", independent of mapFile.
                get { return this.getBool(MAP_LINES); }
                set { this.setBool(MAP_LINES, value); }
            }

            // Debuggable Assembly
            public Microsoft.VisualStudio.VCProjectEngine.linkAssemblyDebug debugAssembly
            {
                // The stored text names whether runtime tracking is on, not the enum name. For
                // example, "RuntimeTracking" reads back as linkAssemblyDebugFull.
                get
                {
                    // Must be non-null, since Equals is called on it directly. The early returns
                    // give first-match order, so the tests never overlap.
                    string debug_assembly = this[DEBUG_ASSEMBLY];
                    if (debug_assembly.Equals(RUNTIME_TRACKING))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkAssemblyDebug.linkAssemblyDebugFull;
                    }
                    if (debug_assembly.Equals(NO_RUNTIME_TRACKING))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkAssemblyDebug.linkAssemblyDebugDisable;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.linkAssemblyDebug.linkAssemblyDebugDefault;
                }
                // Default is stored as NO_DEBUGGABLE. The getter does not match that text, so it
                // falls through and reads back as linkAssemblyDebugDefault.
                set
                {
                    // Starts empty, so an enum value that matches none of the three tests writes
                    // empty text, which reads back as linkAssemblyDebugDefault.
                    string debug_assembly = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkAssemblyDebug.linkAssemblyDebugDefault)
                    {
                        debug_assembly = NO_DEBUGGABLE;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkAssemblyDebug.linkAssemblyDebugFull)
                    {
                        debug_assembly = RUNTIME_TRACKING;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkAssemblyDebug.linkAssemblyDebugDisable)
                    {
                        debug_assembly = NO_RUNTIME_TRACKING;
                    }
                    // The write happens on every set, replacing any earlier text under
                    // DEBUG_ASSEMBLY.
                    this[DEBUG_ASSEMBLY] = debug_assembly;
                }
            }
        }

        //-----------------------------------------------------------------------
        public class SystemSection : Section
        {
            // class members
            //internal test variables
            private const string SUBSYSTEM     = "subsystem";
            /// <summary>
            /// Keys inside the "system" child group. The four size keys hold decimal text, and the
            /// rest hold words or flags.
            /// </summary>
            private const string HEAP_RESERVE  = "heap_reserve";
            private const string HEAP_COMMIT   = "heap_commit";
            private const string STACK_RESERVE = "stack_reserve";
            private const string STACK_COMMIT  = "stack_commit";
            private const string ENABLE_LARGE_ADDR = "enable_large_addr";
            private const string TERMINAL_SERVER   = "terminal_server";
            private const string SWAP_FROM_CD   = "swap_from_cd";
            private const string SWAP_FROM_NET  = "swap_from_net";


            /// <summary>
            /// DEFAULT is written by both addressAware and terminalServer. Changing its text
            /// changes what both properties store and test.
            /// </summary>
            private const string DEFAULT = "Default";
            /// <summary>
            /// NOT_SET is used only by subsystem in this class. It is separate from
            /// GeneralSection's NOT_SET, although the text is the same.
            /// </summary>
            private const string NOT_SET = "NotSet";
            private const string CONSOLE = "Console";
            private const string WINDOWS = "Windows";
            /// <summary>
            /// MORE_2G pairs with addrAwareLarge and NOMORE_2G with addrAwareNoLarge.
            /// </summary>
            private const string MORE_2G = "SupportMore2G";
            private const string NOMORE_2G = "DontSupportMore2G";
            /// <summary>
            /// TERMINAL_AWARE pairs with termSvrAwareYes and TERMINAL_UNAWARE with termSvrAwareNo.
            /// </summary>
            private const string TERMINAL_AWARE = "TerminalServerAware";
            private const string TERMINAL_UNAWARE = "TerminalServerUnaware";

            // c'tor
	        public SystemSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            // Subsystem
            public Microsoft.VisualStudio.VCProjectEngine.subSystemOption subsystem
            {
                get
                {
                    // Must be non-null, because Equals is called on it directly.
                    string subsystem = this[SUBSYSTEM];
                    // This branch and the final return give the same member, so "NotSet", empty
                    // text and unknown words all read as subSystemNotSet.
                    if (subsystem.Equals(NOT_SET))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemNotSet;
                    }
                    if (subsystem.Equals(CONSOLE))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemConsole;
                    }
                    if (subsystem.Equals(WINDOWS))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemWindows;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemNotSet;
                }
                set
                {
                    // Only Console, Windows and NotSet are mapped. Any other subSystemOption value
                    // leaves this empty, and empty text reads back as subSystemNotSet.
                    string subsystem = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemConsole)
                    {
                        subsystem = CONSOLE;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemWindows)
                    {
                        subsystem = WINDOWS;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemNotSet)
                    {
                        subsystem = NOT_SET;
                    }
                    // Written on every set, so an unmapped value replaces an earlier "Console" or
                    // "Windows".
                    this[SUBSYSTEM] = subsystem;
                }
            }

            // Heap Reserve Size
            public int heapReserve
            {
                // int.Parse throws FormatException on empty or non-numeric text, so an unset size
                // cannot be read. Setting a value first avoids this.
                get { return int.Parse(this[HEAP_RESERVE]); }
                // The value is stored as plain decimal text, for example 1048576 becomes
                // "1048576", which int.Parse reads back unchanged.
                set { this[HEAP_RESERVE] = value.ToString(); }
            }

            // Heap Commit Size
            public int heapCommit
            {
                // Same round trip as heapReserve: decimal text on write and int.Parse on read.
                // Stored text outside the int range makes int.Parse throw OverflowException.
                get { return int.Parse(this[HEAP_COMMIT]); }
                set { this[HEAP_COMMIT] = value.ToString(); }
            }

            // Stack Reserve Size
            public int stackReserve
            {
                // int.Parse throws FormatException when nothing numeric is stored, so set this
                // before reading it.
                get { return int.Parse(this[STACK_RESERVE]); }
                // Stored as decimal text, for example 65536 becomes "65536".
                set { this[STACK_RESERVE] = value.ToString(); }
            }

            // Stack Commit Size
            public int stackCommit
            {
                // Reading throws if the stored text is empty or not a whole number.
                get { return int.Parse(this[STACK_COMMIT]); }
                set { this[STACK_COMMIT] = value.ToString(); }
            }

            // Enable Address Aware
            public Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType addressAware
            {
                // Exact text matches only. Empty or unknown text reads back as addrAwareDefault,
                // the same as "Default".
                get
                {
                    // Must be non-null, since Equals is called on it directly.
                    string addr_aware = this[ENABLE_LARGE_ADDR];
                    if (addr_aware.Equals(DEFAULT))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareDefault;
                    }
                    if (addr_aware.Equals(MORE_2G))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareLarge;
                    }
                    if (addr_aware.Equals(NOMORE_2G))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareNoLarge;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareDefault;
                }
                // Each enum value is written as the text its getter branch tests, so Large,
                // NoLarge and Default all survive a write followed by a read.
                set
                {
                    // Starts empty, so an unmapped addressAwarenessType value writes empty text,
                    // which reads back as addrAwareDefault.
                    string addr_aware = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareLarge)
                    {
                        addr_aware = MORE_2G;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareNoLarge)
                    {
                        addr_aware = NOMORE_2G;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareDefault)
                    {
                        addr_aware = DEFAULT;
                    }
                    this[ENABLE_LARGE_ADDR] = addr_aware;
                }
            }

            // Terminal Server Aware
            public Microsoft.VisualStudio.VCProjectEngine.termSvrAwarenessType terminalServer
            {
                // Empty or unknown text reads back as termSvrAwareDefault, the same as the stored
                // "Default".
                get
                {
                    // Must be non-null, since Equals is called on it directly.
                    string terminal_server = this[TERMINAL_SERVER];
                    if (terminal_server.Equals(DEFAULT))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.termSvrAwarenessType.termSvrAwareDefault;
                    }
                    if (terminal_server.Equals(TERMINAL_AWARE))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.termSvrAwarenessType.termSvrAwareYes;
                    }
                    if (terminal_server.Equals(TERMINAL_UNAWARE))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.termSvrAwarenessType.termSvrAwareNo;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.termSvrAwarenessType.termSvrAwareDefault;

                }
                set
                {
                    // Each of the three members is written as a word the getter tests, so each
                    // survives a write followed by a read. An unmapped value writes empty text,
                    // which reads as termSvrAwareDefault.
                    string terminal_server = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.termSvrAwarenessType.termSvrAwareDefault)
                    {
                        terminal_server = DEFAULT;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.termSvrAwarenessType.termSvrAwareNo)
                    {
                        terminal_server = TERMINAL_UNAWARE;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.termSvrAwarenessType.termSvrAwareYes)
                    {
                        terminal_server = TERMINAL_AWARE;
                    }
                    // Written on every set, replacing any earlier text under TERMINAL_SERVER.
                    this[TERMINAL_SERVER] = terminal_server;
                }
            }

            // Swap From Removable Device
            public bool swapFromCD
            {
                // Flag under "swap_from_cd", independent of swapFromNet.
                get { return this.getBool(SWAP_FROM_CD); }
                set { this.setBool(SWAP_FROM_CD, value); }
            }

            // Swap From Network
            public bool swapFromNet
            {
                // Flag under "swap_from_net", independent of swapFromCD.
                get { return this.getBool(SWAP_FROM_NET); }
                set { this.setBool(SWAP_FROM_NET, value); }
            }
        }

        //-----------------------------------------------------------------------
        public class OptimizationSection : Section
        {
            // class members
            //internal test variables
            private const string REFERENCES = "references";
            /// <summary>
            /// Keys inside the "optimization" child group. COMDAT holds the folding word read by
            /// optFolding.
            /// </summary>
            private const string COMDAT = "comdat";
            private const string OPT_FOR_WIN98 = "opt_for_win98";
            private const string FUNC_ORDER = "func_order";

            private const string DEFAULT = "Default";
            /// <summary>
            /// KEEP_REFERENCES pairs with optReferences and NO_REFERENCES with optNoReferences, so
            /// the stored words do not repeat the enum names.
            /// </summary>
            private const string KEEP_REFERENCES = "KeepUnreferencedData";
            private const string NO_REFERENCES = "EliminateUnreferencedData";
            /// <summary>
            /// Used only by optFolding. DONT_REMOVE_COMDAT pairs with optNoFolding and
            /// REMOVE_COMDAT with optFolding.
            /// </summary>
            private const string DONT_REMOVE_COMDAT = "DontRemoveRedundantCOMDAT";
            private const string REMOVE_COMDAT = "RemoveRedundantCOMDAT";

            // c'tor
	        public OptimizationSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            // References
            public Microsoft.VisualStudio.VCProjectEngine.optRefType optReferences
            {
                // Text other than the three known names, including empty text, reads back as
                // optReferencesDefault.
                get
                {
                    // Must be non-null, since Equals is called on it directly.
                    string references = this[REFERENCES];
                    if (references.Equals(DEFAULT))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.optRefType.optReferencesDefault;
                    }
                    if (references.Equals(NO_REFERENCES))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.optRefType.optNoReferences;
                    }
                    if (references.Equals(KEEP_REFERENCES))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.optRefType.optReferences;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.optRefType.optReferencesDefault;

                }
                set
                {
                    // Each optRefType member handled here is written as a word the getter tests
                    // explicitly, so all three round-trip. Any other value writes empty text.
                    string references = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optRefType.optReferencesDefault)
                    {
                        references = DEFAULT;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optRefType.optReferences)
                    {
                        references = KEEP_REFERENCES;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optRefType.optNoReferences)
                    {
                        references = NO_REFERENCES;
                    }
                    this[REFERENCES] = references;
                }
            }

            // COMDAT Folding
            public Microsoft.VisualStudio.VCProjectEngine.optFoldingType optFolding
            {
                // "Default" has no branch here. It reads back as optFoldingDefault only through
                // the final fallback.
                get
                {
                    // Must be non-null, since Equals is called on it directly.
                    string folding = this[COMDAT];
                    if (folding.Equals(DONT_REMOVE_COMDAT))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.optFoldingType.optNoFolding;
                    }
                    if (folding.Equals(REMOVE_COMDAT))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.optFoldingType.optFolding;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.optFoldingType.optFoldingDefault;
                }
                // Default is written as "Default", which the getter reaches through its fallback,
                // so the value still survives a write followed by a read.
                set
                {
                    string folding = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optFoldingType.optFolding)
                    {
                        folding = REMOVE_COMDAT;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optFoldingType.optNoFolding)
                    {
                        folding = DONT_REMOVE_COMDAT;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optFoldingType.optFoldingDefault)
                    {
                        folding = DEFAULT;
                    }
                    this[COMDAT] = folding;
                }
            }

            // Optimize for Windows98
            public Microsoft.VisualStudio.VCProjectEngine.optWin98Type optWin98
            {
                // The explicit "Default" branch and the fallback return the same value, so any
                // unknown text also means optWin98Default.
                get
                {
                    // "Yes" and "No" are literals here and in the setter below. The two places
                    // must keep the same spelling, or a written value reads back as
                    // optWin98Default.
                    string win98 = this[OPT_FOR_WIN98];
                    if (win98.Equals("Yes"))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.optWin98Type.optWin98Yes;
                    }
                    if (win98.Equals("No"))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.optWin98Type.optWin98No;
                    }
                    if (win98.Equals(DEFAULT))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.optWin98Type.optWin98Default;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.optWin98Type.optWin98Default;
                }
                set
                {
                    // Starts empty, so an unmapped optWin98Type value writes empty text, which
                    // reads back as optWin98Default.
                    string win98 = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optWin98Type.optWin98Default)
                    {
                        win98 = DEFAULT;
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optWin98Type.optWin98No)
                    {
                        win98 = "No";
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.optWin98Type.optWin98Yes)
                    {
                        win98 = "Yes";
                    }
                    this[OPT_FOR_WIN98] = win98;
                }
            }

            // Function Order
            public string funcOrder
            {
                // The function order text, usually a file name, is passed through unchanged.
                get { return this[FUNC_ORDER]; }
                set { this[FUNC_ORDER] = value; }
            }
        }

        //-----------------------------------------------------------------------
        public class EmbedIDLSection : Section
        {
            // class members
            //internal test variables
            private const string MIDL_COMMANDS  = "midl_commands";
            /// <summary>
            /// Keys inside the child group named by EMBED_IDL_SECTION.
            /// </summary>
            private const string IGNORE_EMBED_IDL = "ignore_embed_idl";
            private const string FILE_NAME = "file_name";
            private const string TYPE_LIB = "type_lib";
            /// <summary>
            /// The stored key text is "typelib_id", and only this text reaches the group.
            /// </summary>
            private const string TYPE_RESOURCE_ID = "typelib_id";

            // c'tor
	        public EmbedIDLSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            // MIDL Commands
            public string midlCommands
            {
                // Commands are stored as one unparsed string.
                get { return this[MIDL_COMMANDS]; }
                set { this[MIDL_COMMANDS] = value; }
            }

            // Ignore Embedded IDL
            public bool ignoreEmbeddedIDL
            {
                // Flag under "ignore_embed_idl".
                get { return this.getBool(IGNORE_EMBED_IDL); }
                set { this.setBool(IGNORE_EMBED_IDL, value); }
            }

            // Filename
            public string mergedIDLFile
            {
                // The merged IDL file name is passed through unchanged.
                get { return this[FILE_NAME]; }
                set { this[FILE_NAME] = value; }
            }

            // Type Library
            public string typeLibrary
            {
                // The type library name is passed through unchanged.
                get { return this[TYPE_LIB]; }
                set { this[TYPE_LIB] = value; }
            }

            // Type Library Resource ID
            public int typeResourceId
            {
                // int.Parse throws FormatException if no resource id has been stored, because
                // empty text is not a number.
                get { return int.Parse(this[TYPE_RESOURCE_ID]); }
                // Stored as decimal text, for example 1 becomes "1", which int.Parse reads back as
                // 1.
                set { this[TYPE_RESOURCE_ID] = value.ToString(); }
            }
        }

        //-----------------------------------------------------------------------
        public class AdvancedSection : Section
        {
            // class members
            //internal test variables
            private const string ENTRY_POINT          = "entry_point";  
            /// <summary>
            /// Keys inside the "advanced" child group. IMPORT_LIB and DELAYED_DLL share text or
            /// meaning with keys in other sections, but each section reads its own group.
            /// </summary>
            private const string RESOURCE_ONLY_DLL    = "resource_only_dll";
            private const string SET_CHECKSUM         = "set_checksum";
            private const string BASE_ADDRESS         = "base_address";
            private const string FIXED_BASE_ADDRESS   = "fixed_base_address";
            private const string TURN_OFF_ASSSEMBLY   = "turn_off_assembly";
            /// <summary>
            /// "delay_loaded" is a flag here. InputSection keeps the list of names under
            /// "delay_loaded_dlls".
            /// </summary>
            private const string DELAYED_DLL          = "delay_loaded";
            /// <summary>
            /// Holds the import library as text, while GeneralSection reads the same key text from
            /// its own group as a flag.
            /// </summary>
            private const string IMPORT_LIB           = "import_lib";
            private const string MERGE_SECTIONS       = "merge_sections";
            private const string TARGET_MACHINE       = "target_machine";
            private const string COMMAND_LINE         = "command_line";

            // c'tor
	        public AdvancedSection (Dalvelix.Group g)
		        : base(g)
	        {
            }

            // Entry Point Symbol
            public string entryPoint
            {
                // The symbol name is passed through unchanged.
                get { return this[ENTRY_POINT]; }
                set { this[ENTRY_POINT] = value; }
            }

            // No Entry Point
            public bool resourceOnlyDll
            {
                // Flag under "resource_only_dll". Nothing here clears entryPoint when it is set.
                get { return this.getBool(RESOURCE_ONLY_DLL); }
                set { this.setBool(RESOURCE_ONLY_DLL, value); }
            }

            // Set Checksum
            public bool setChecksum
            {
                // Flag under "set_checksum".
                get { return this.getBool(SET_CHECKSUM); }
                set { this.setBool(SET_CHECKSUM, value); }
            }

            // Base Address
            public string baseAddress
            {
                // Kept as text, not a number, so hex or symbolic forms pass through without
                // parsing.
                get { return this[BASE_ADDRESS]; }
                set { this[BASE_ADDRESS] = value; }
            }

            // Fixed Base Address
            public Microsoft.VisualStudio.VCProjectEngine.linkFixedBaseAddress fixedBaseAddress
            {
                // Only the exact text "Yes" or "No" is recognised. Anything else reads back as
                // linkFixedBaseAddressDefault.
                get
                {
                    // Must be non-null, since Equals is called on it directly.
                    string fixed_base_address = this[FIXED_BASE_ADDRESS];
                    if (fixed_base_address.Equals("Yes"))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkFixedBaseAddress.linkFixedBaseAddressYes;
                    }
                    if (fixed_base_address.Equals("No"))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.linkFixedBaseAddress.linkFixedBaseAddressNo;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.linkFixedBaseAddress.linkFixedBaseAddressDefault;
                }
                set
                {
                    // "Default" is written for linkFixedBaseAddressDefault and reaches the
                    // getter's fallback. An unmapped value writes empty text, which also reads as
                    // Default.
                    string fixed_base_address = "";
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkFixedBaseAddress.linkFixedBaseAddressNo)
                    {
                        fixed_base_address = "No";
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkFixedBaseAddress.linkFixedBaseAddressYes)
                    {
                        fixed_base_address = "Yes";
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.linkFixedBaseAddress.linkFixedBaseAddressDefault)
                    {
                        fixed_base_address = "Default";
                    }
                    this[FIXED_BASE_ADDRESS] = fixed_base_address;
                }
            }

            // Turn of Assembly Generation
            public bool turnoffAssemblyGeneration
            {
                // Flag under "turn_off_assembly".
                get { return this.getBool(TURN_OFF_ASSSEMBLY); }
                set { this.setBool(TURN_OFF_ASSSEMBLY, value); }
            }

            // Delay Loaded Dlls
            public bool delayLoadedDll
            {
                // Flag under "delay_loaded", separate from InputSection.delayLoadedDLLs.
                get { return this.getBool(DELAYED_DLL); }
                set { this.setBool(DELAYED_DLL, value); }
            }

            // Import Library
            public string importLib
            {
                // The import library path is passed through unchanged.
                get { return this[IMPORT_LIB]; }
                set { this[IMPORT_LIB] = value; }
            }

            // Merge Sections
            public string mergeSections
            {
                // The section merge text is stored as one unparsed string.
                get { return this[MERGE_SECTIONS]; }
                set { this[MERGE_SECTIONS] = value; }
            }

            // Target Platform
            public Microsoft.VisualStudio.VCProjectEngine.machineTypeOption targetMachine
            {
                // Only "x86" is recognised. Any other stored text, including "NotSet", reads back
                // as machineNotSet.
                get
                {
                    // Must be non-null, since Equals is called on it directly.
                    string machine_type = this[TARGET_MACHINE];
                    if (machine_type.Equals("x86"))
                    {
                        return Microsoft.VisualStudio.VCProjectEngine.machineTypeOption.machineX86;
                    }
                    return Microsoft.VisualStudio.VCProjectEngine.machineTypeOption.machineNotSet;
                }
                // Only machineX86 and machineNotSet write a value. For any other enum value the
                // stored text is left as it was.
                set
                {
                    // Separate if tests rather than else-if. Since value equals at most one of the
                    // two members, at most one write happens per set.
                    if (value == Microsoft.VisualStudio.VCProjectEngine.machineTypeOption.machineX86)
                    {
                        // Writes the same "x86" literal the getter tests, so machineX86 survives a
                        // write followed by a read.
                        this[TARGET_MACHINE] = "x86";
                    }
                    if (value == Microsoft.VisualStudio.VCProjectEngine.machineTypeOption.machineNotSet)
                    {
                        this[TARGET_MACHINE] = "NotSet";
                    }
                }
            }
        }
        #endregion
    }
}
