/*
 * Exposes compiler settings stored in a Group as typed properties, with one nested Section
 * subclass for each settings area. CompilerSection's constructor asks its Group for a child group
 * by name for each of nine areas and wraps each child in the matching nested section. When that
 * Group is null, every area stays null. Most nested sections translate between VCProjectEngine
 * enum values and fixed text spellings: getters compare the stored text against known spellings
 * and fall back to a default, and setters write the matching spelling. Plain text and boolean
 * settings pass straight through the inherited indexer and getBool/setBool.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;

namespace Dalvelix
{
    /// <summary>
    /// Root of the compiler settings tree. It holds one nested section per area, and callers reach
    /// each area through a read-only property.
    /// </summary>
    public class CompilerSection : Section
    {
        /// <summary>
        /// Child group names, one per nested section. The constructor passes each to g.group, so
        /// changing a name points that section at a different child group.
        /// </summary>
        const string GENERAL_SECTION_NAME = "general";
        const string OPTIMIZATION_SECTION_NAME = "optimization";
        const string PREPROCESSOR_SECTION_NAME = "preprocessor";
        const string CODE_GENERATION_SECTION_NAME = "codegeneration";
        const string LANGUAGE_SECTION_NAME = "language";
        const string PRECOMPILED_HEADERS_SECTION_NAME = "precompiled_headers";
        const string OUTPUT_FILES_SECTION_NAME = "output_files";
        const string BROWSE_INFORMATION_SECTION_NAME = "browse_information";
        const string ADVANCED_SECTION_NAME = "advanced";

        /// <summary>
        /// Assigned only in the constructor and exposed through getters without setters. The
        /// sections are fixed for the object's lifetime, and all nine stay null when the
        /// constructor receives a null Group.
        /// </summary>
        GeneralSection m_general;
        OptimizationSection m_optimization;
        PreprocessorSection m_preprocessor;
        CodeGenerationSection m_codegeneration;
        LanguageSection m_language;
        PrecompiledHeadersSection m_precompiled;
        OutputFilesSection m_outputfiles;
        BrowseInformationSection m_browse_information;
        AdvancedSection m_advanced;

        /// <summary>
        /// Passes the Group to the base Section first, then builds the nine area sections from
        /// named child groups of that same Group.
        /// </summary>
        public CompilerSection(Group g)
            : base(g)
        {
            // A null Group skips every g.group call, which would otherwise dereference null. Each
            // area property then returns null, so callers must check before using one.
            if (g != null)
            {
                m_general = new GeneralSection(g.group(GENERAL_SECTION_NAME));
                m_optimization = new OptimizationSection(g.group(OPTIMIZATION_SECTION_NAME));
                m_preprocessor = new PreprocessorSection(g.group(PREPROCESSOR_SECTION_NAME));
                m_codegeneration = new CodeGenerationSection(g.group(CODE_GENERATION_SECTION_NAME));
                m_language = new LanguageSection(g.group(LANGUAGE_SECTION_NAME));
                m_precompiled = new PrecompiledHeadersSection(g.group(PRECOMPILED_HEADERS_SECTION_NAME));
                m_outputfiles = new OutputFilesSection(g.group(OUTPUT_FILES_SECTION_NAME));
                m_browse_information = new BrowseInformationSection(g.group(BROWSE_INFORMATION_SECTION_NAME));
                m_advanced = new AdvancedSection(g.group(ADVANCED_SECTION_NAME));
            }
        }
        /// <summary>
        /// Each accessor below returns the section built in the constructor, or null if the Group
        /// was null. The returned object reads and writes through its own child group.
        /// </summary>
        public GeneralSection general
        {
            get { return m_general; }
        }
        public OptimizationSection optimization
        {
            get { return m_optimization; }
        }
        public PreprocessorSection preprocessor
        {
            get { return m_preprocessor; }
        }
        public CodeGenerationSection codeGeneration
        {
            get { return m_codegeneration; }
        }
        public LanguageSection language
        {
            get { return m_language; }
        }
        public PrecompiledHeadersSection precompiled
        {
            get { return m_precompiled; }
        }
        public OutputFilesSection outputFiles
        {
            get { return m_outputfiles; }
        }
        public BrowseInformationSection browseInformation
        {
            get { return m_browse_information; }
        }
        public AdvancedSection advanced
        {
            get { return m_advanced; }
        }
        /// <summary>
        /// General compiler settings. Two are enum-valued (debug format and warning level), and the
        /// rest are plain text or booleans.
        /// </summary>
        public class GeneralSection : Section
        {
            /// <summary>
            /// Keys looked up in this section's own Group through the inherited indexer and
            /// getBool/setBool.
            /// </summary>
            const string ADDITIONAL_INCLUDE_DIRS            = "additional_include";
            const string ADDITIONAL_USING_DIRS              = "additional_using";
            const string DEBUG_INFO                         = "debug_info";
            const string STARTUP_BANNER                     = "suppress_startup_banner";
            const string WARNING_LEVEL                      = "warning_level";
            const string PORTABILITY_64                     = "portability_64";
            const string WARNING_AS_ERROR                   = "warning_as_error";

            /// <summary>
            /// Stored spellings for the debug information format. Matching is exact and
            /// case-sensitive, so "disabled" does not equal "Disabled" and falls to the getter's
            /// default.
            /// </summary>
            const string DEBUG_INFO_DISABLED = "Disabled";
            const string DEBUG_INFO_EDIT_AND_CONTINUE = "EditAndContinue";
            const string DEBUG_INFO_ENABLED = "Enabled";
            const string DEBUG_INFO_LINE_ONLY = "LineInfoOnly";
            const string DEBUG_INFO_OLD_STYLE = "OldStyleInfo";

            /// <summary>
            /// Stored spellings for warning levels 0 through 4, each mapped one-to-one to a
            /// warningLevelOption value.
            /// </summary>
            const string WARNING_LEVEL_0 = "Level0";
            const string WARNING_LEVEL_1 = "Level1";
            const string WARNING_LEVEL_2 = "Level2";
            const string WARNING_LEVEL_3 = "Level3";
            const string WARNING_LEVEL_4 = "Level4";

            public GeneralSection(Group g)
                : base(g)
            {
            }

            /// <summary>
            /// Raw text passed through unchanged. Any separator or list format is whatever the
            /// caller stores.
            /// </summary>
            public string additionalIncludeDirs
            {
                get { return this[ADDITIONAL_INCLUDE_DIRS]; }
                set { this[ADDITIONAL_INCLUDE_DIRS] = value; }
            }
            public string additionalUsingDirs
            {
                get { return this[ADDITIONAL_USING_DIRS]; }
                set { this[ADDITIONAL_USING_DIRS] = value; }
            }
            /// <summary>
            /// Reads and writes the debug format as a debugOption. The getter maps four spellings,
            /// and the setter writes the same four.
            /// </summary>
            public debugOption debugInformationFormat
            {

                get
                {
                    // Compares with ==, which is null-safe for strings, so a null value falls
                    // through to the default instead of throwing.
                    String str = this[DEBUG_INFO];
                    if (str == DEBUG_INFO_DISABLED)
                        return debugOption.debugDisabled;
                    if (str == DEBUG_INFO_ENABLED)
                        return debugOption.debugEnabled;
                    if (str == DEBUG_INFO_EDIT_AND_CONTINUE)
                        return debugOption.debugEditAndContinue;
                    if (str == DEBUG_INFO_OLD_STYLE)
                        return debugOption.debugOldStyleInfo;
                    // Fallback for any unmatched text, including the LineInfoOnly spelling, which
                    // has no case above. For example, stored "LineInfoOnly" reads back as
                    // debugEditAndContinue.
                    return debugOption.debugEditAndContinue;
                }
                // Each check is independent, and at most one matches. A value outside the four
                // handled options writes nothing and leaves the previous stored text in place.
                set
                {
                    if (value == debugOption.debugDisabled)
                        this[DEBUG_INFO] = DEBUG_INFO_DISABLED;
                    if (value == debugOption.debugEnabled)
                        this[DEBUG_INFO] = DEBUG_INFO_ENABLED;
                    if (value == debugOption.debugEditAndContinue)
                        this[DEBUG_INFO] = DEBUG_INFO_EDIT_AND_CONTINUE;
                    if (value == debugOption.debugOldStyleInfo)
                        this[DEBUG_INFO] = DEBUG_INFO_OLD_STYLE;
                }
            }
            /// <summary>
            /// Boolean stored under the suppress_startup_banner key. True means the banner is
            /// suppressed, as the key name says.
            /// </summary>
            public bool suppressStartupBanner
            {
                get { return getBool(STARTUP_BANNER); }
                set { setBool(STARTUP_BANNER, value); }
            }
            /// <summary>
            /// Maps the five warning-level spellings to warningLevelOption values. Like the debug
            /// getter, it uses null-safe == comparisons.
            /// </summary>
            public warningLevelOption warningLevel
            {
                get
                {
                    String str = this[WARNING_LEVEL];
                    if (str == WARNING_LEVEL_0)
                        return warningLevelOption.warningLevel_0;
                    if (str == WARNING_LEVEL_1)
                        return warningLevelOption.warningLevel_1;
                    if (str == WARNING_LEVEL_2)
                        return warningLevelOption.warningLevel_2;
                    if (str == WARNING_LEVEL_3)
                        return warningLevelOption.warningLevel_3;
                    if (str == WARNING_LEVEL_4)
                        return warningLevelOption.warningLevel_4;
                    // Fallback for unmatched text. For example, stored "level3" (lowercase) or
                    // "Level5" both read as warningLevel_3.
                    return warningLevelOption.warningLevel_3;
                }
                // Separate ifs in which at most one matches. A value outside Level0 to Level4
                // writes nothing, so the earlier stored text remains.
                set
                {
                    if (value == warningLevelOption.warningLevel_0)
                        this[WARNING_LEVEL] = WARNING_LEVEL_0;
                    if (value == warningLevelOption.warningLevel_1)
                        this[WARNING_LEVEL] = WARNING_LEVEL_1;
                    if (value == warningLevelOption.warningLevel_2)
                        this[WARNING_LEVEL] = WARNING_LEVEL_2;
                    if (value == warningLevelOption.warningLevel_3)
                        this[WARNING_LEVEL] = WARNING_LEVEL_3;
                    if (value == warningLevelOption.warningLevel_4)
                        this[WARNING_LEVEL] = WARNING_LEVEL_4;
                }
            }
            /// <summary>
            /// Boolean settings stored through getBool/setBool under their own keys. The text form
            /// they use is decided by the base Section.
            /// </summary>
            public bool portability64
            {
                get { return getBool(PORTABILITY_64); }
                set { setBool(PORTABILITY_64, value); }
            }
            public bool warnAsError
            {
                get { return getBool(WARNING_AS_ERROR); }
                set { setBool(WARNING_AS_ERROR, value); }
            }
        }

        /// <summary>
        /// Optimization settings. Enum-valued entries are the overall optimization level, inline
        /// expansion and size-or-speed preference; the others are booleans.
        /// </summary>
        public class OptimizationSection : Section
        {
            /// <summary>
            /// Keys in the optimization child group. ENABLE_OPT holds the optimization level text.
            /// </summary>
            const string ENABLE_OPT                 = "enable";
            const string GLOBAL_OPT                 = "global_opt";
            const string INLINE_FUNCTION            = "inline_function";
            const string INTRINSIC_FUNCTION         = "intrinsic_function";
            const string FLOATING_POINT_CONSISTENCY = "floating_point_cnst";
            const string SIZE_OR_SPEED              = "size_or_speed";
            const string OMIT_FRAME_POINTERS        = "omit_frame_pointers";
            const string ENABLE_FIBER_OPT           = "enable_fiber_safe_opt";
            const string OPT_FOR_PROCESSOR          = "opt_for_processor";
            const string OPT_FOR_WINDOWS            = "opt_for_windows";

            /// <summary>
            /// Stored spellings for optimizeOption values, matched exactly and case-sensitively.
            /// </summary>
            const string DISABLED_OPT               = "Disabled";
            const string MINIMIZE_SIZE_OPT          = "MinimizeSize";
            const string MAXIMIZE_SPEED_OPT         = "MaximizeSpeed";
            const string FULL_OPTIMIZATION_OPT      = "FullOptimization";
            const string CUSTOM_OPT                 = "Custom";

            /// <summary>
            /// Stored spellings for inline expansion and for the size-or-speed preference.
            /// </summary>
            const string DISABLE_INLINE = "Disable";
            const string INLINE_ONLY = "InlineOnly";
            const string ANY_SUITABLE = "AnySuitable";

            const string NEITHER = "Neither";
            const string FAVOR_FAST_CODE = "FavorFastCode";
            const string FAVOR_SMALL_CODE = "FavorSmallCode";

            const string BLENDED = "Blended";
            const string PENTIUM = "Pentium";
            const string PENTIUM_PRO = "PentiumPro_2_3";
            const string P4 = "Pentium4AndAbove";

            public OptimizationSection(Group g)
                : base(g)
            {
            }
            /// <summary>
            /// Maps the five optimization spellings to optimizeOption values, with optimizeDisabled
            /// as the fallback.
            /// </summary>
            public optimizeOption optimization
            {
                get
                {
                    // Unlike the General section, these getters call Equals on the stored text.
                    // They therefore need a non-null string from the indexer, since calling Equals
                    // on null throws NullReferenceException.
                    String str = this[ENABLE_OPT];
                    if (str.Equals(DISABLED_OPT))
                        return optimizeOption.optimizeDisabled;
                    if (str.Equals(MINIMIZE_SIZE_OPT))
                        return optimizeOption.optimizeMinSpace;
                    if (str.Equals(MAXIMIZE_SPEED_OPT))
                        return optimizeOption.optimizeMaxSpeed;
                    if (str.Equals(FULL_OPTIMIZATION_OPT))
                        return optimizeOption.optimizeFull;
                    if (str.Equals(CUSTOM_OPT))
                        return optimizeOption.optimizeCustom;
                    // Reached for any text outside the five spellings. For example, "Full" (not
                    // "FullOptimization") reads as optimizeDisabled.
                    return optimizeOption.optimizeDisabled;
                }
                // Independent ifs in which at most one matches. An optimizeOption outside these
                // five writes nothing, so the previous text stays.
                set
                {
                    if (value == optimizeOption.optimizeDisabled)
                        this[ENABLE_OPT] = DISABLED_OPT;
                    if (value == optimizeOption.optimizeCustom)
                        this[ENABLE_OPT] = CUSTOM_OPT;
                    if (value == optimizeOption.optimizeFull)
                        this[ENABLE_OPT] = FULL_OPTIMIZATION_OPT;
                    if (value == optimizeOption.optimizeMaxSpeed)
                        this[ENABLE_OPT] = MAXIMIZE_SPEED_OPT;
                    if (value == optimizeOption.optimizeMinSpace)
                        this[ENABLE_OPT] = MINIMIZE_SIZE_OPT;
                }
            }
            /// <summary>
            /// Boolean stored under global_opt.
            /// </summary>
            public bool globalOptimizations
            {
                get { return getBool(GLOBAL_OPT); }
                set { setBool(GLOBAL_OPT, value); }
            }
            /// <summary>
            /// Maps Disable, InlineOnly and AnySuitable to inlineExpansionOption values.
            /// </summary>
            public inlineExpansionOption inlineFunctionExpansion
            {
                get
                {
                    String str = this[INLINE_FUNCTION];
                    if (str.Equals(DISABLE_INLINE))
                        return inlineExpansionOption.expandDisable;
                    if (str.Equals(INLINE_ONLY))
                        return inlineExpansionOption.expandOnlyInline;
                    if (str.Equals(ANY_SUITABLE))
                        return inlineExpansionOption.expandAnySuitable;
                    // Unknown text reads as expandDisable, the same result as the explicit
                    // "Disable" spelling.
                    return inlineExpansionOption.expandDisable;
                }
                // Writes only for the three handled values. Any other inlineExpansionOption leaves
                // the stored text as it was.
                set
                {
                    if (value == inlineExpansionOption.expandAnySuitable)
                        this[INLINE_FUNCTION] = ANY_SUITABLE;
                    if (value == inlineExpansionOption.expandOnlyInline)
                        this[INLINE_FUNCTION] = INLINE_ONLY;
                    if (value == inlineExpansionOption.expandDisable)
                        this[INLINE_FUNCTION] = DISABLE_INLINE;
                }
            }
            /// <summary>
            /// Boolean stored under intrinsic_function.
            /// </summary>
            public bool enableIntrinsicFunctions
            {
                get { return getBool(INTRINSIC_FUNCTION); }
                set { setBool(INTRINSIC_FUNCTION, value); }
            }
            public bool improveFloatingPointConsistency
            {
                get { return getBool(FLOATING_POINT_CONSISTENCY); }
                set { setBool(FLOATING_POINT_CONSISTENCY, value); }
            }
            /// <summary>
            /// Maps the size-or-speed preference. Only the two favor spellings are tested in the
            /// getter.
            /// </summary>
            public favorSizeOrSpeedOption favorSizeOrSpeed
            {
                get
                {
                    String str = this[SIZE_OR_SPEED];
                    if (str.Equals(FAVOR_FAST_CODE))
                        return favorSizeOrSpeedOption.favorSpeed;
                    if (str.Equals(FAVOR_SMALL_CODE))
                        return favorSizeOrSpeedOption.favorSize;
                    // Covers the "Neither" spelling that the setter writes, so favorNone
                    // round-trips through this fallback rather than through an explicit match.
                    return favorSizeOrSpeedOption.favorNone;
                }
                // favorNone is stored as "Neither". A value outside the three handled options
                // writes nothing.
                set
                {
                    if (value == favorSizeOrSpeedOption.favorSpeed)
                        this[SIZE_OR_SPEED] = FAVOR_FAST_CODE;
                    if (value == favorSizeOrSpeedOption.favorSize)
                        this[SIZE_OR_SPEED] = FAVOR_SMALL_CODE;
                    if (value == favorSizeOrSpeedOption.favorNone)
                        this[SIZE_OR_SPEED] = NEITHER;
                }
            }
            /// <summary>
            /// Remaining optimization booleans, each stored under its own key through
            /// getBool/setBool.
            /// </summary>
            public bool omitFramePointers
            {
                get { return getBool(OMIT_FRAME_POINTERS); }
                set { setBool(OMIT_FRAME_POINTERS, value); }
            }
            public bool enableFiberOptimization
            {
                get { return getBool(ENABLE_FIBER_OPT); }
                set { setBool(ENABLE_FIBER_OPT, value); }
            }
            public bool optimizeForWindows
            {
                get { return getBool(OPT_FOR_WINDOWS); }
                set { setBool(OPT_FOR_WINDOWS, value); }
            }
        }

        /// <summary>
        /// Preprocessor settings: the definitions text, two booleans and the preprocessed-file
        /// mode.
        /// </summary>
        public class PreprocessorSection : Section
        {
            /// <summary>
            /// Keys in the preprocessor child group. DEFINITIONS holds the definitions as raw text.
            /// </summary>
            const string DEFINITIONS                    = "defs";
            const string IGNORE_STANDARD_INCLUDE_PATH   = "ignore_standard_include_path";
            const string GENERATE_PREPROCESSED_FILE     = "generate_preprocessed_file";
            const string KEEP_COMMENTS                  = "keep_comments";

            public PreprocessorSection(Group g)
                : base(g)
            {
            }
            public bool keepComments
            {
                get { return getBool(KEEP_COMMENTS); }
                set { setBool(KEEP_COMMENTS, value); }
            }
            /// <summary>
            /// Raw text passed through unchanged. Splitting into individual definitions is left to
            /// whoever reads it.
            /// </summary>
            public string preprocessorDefinitions
            {
                get { return this[DEFINITIONS]; }
                set { this[DEFINITIONS] = value; }
            }
            public bool ignoreStandardIncludePath
            {
                get { return getBool(IGNORE_STANDARD_INCLUDE_PATH); }
                set { setBool(IGNORE_STANDARD_INCLUDE_PATH, value); }
            }
            /// <summary>
            /// Maps the preprocessed-file mode. The spellings are written inline rather than as
            /// constants.
            /// </summary>
            public preprocessOption generatePreprocessedFile
            {
                get
                {
                    String str = this[GENERATE_PREPROCESSED_FILE];
                    // Only Yes and NoLineNumbers are matched explicitly. "No", and any other text,
                    // reaches the preprocessNo fallback below.
                    if (str.Equals("Yes"))
                        return preprocessOption.preprocessYes;
                    if (str.Equals("NoLineNumbers"))
                        return preprocessOption.preprocessNoLineNumbers;
                    return preprocessOption.preprocessNo;
                }
                // Writes "No", "Yes" or "NoLineNumbers". Any other preprocessOption writes
                // nothing.
                set
                {
                    if (value == preprocessOption.preprocessNo)
                        this[GENERATE_PREPROCESSED_FILE] = "No";
                    if (value == preprocessOption.preprocessYes)
                        this[GENERATE_PREPROCESSED_FILE] = "Yes";
                    if (value == preprocessOption.preprocessNoLineNumbers)
                        this[GENERATE_PREPROCESSED_FILE] = "NoLineNumbers";
                }
            }
        }

        /// <summary>
        /// Code generation settings: several booleans plus four enum-valued entries (runtime
        /// checks, runtime library, struct alignment and enhanced instruction set).
        /// </summary>
        public class CodeGenerationSection : Section
        {
            const string STRING_POOLING             = "string_pooling";
            const string MINIMAL_REBUILD            = "minimal_rebuild";
            const string ENABLE_EXCEPTIONS          = "enable_exceptions";
            const string SMALLER_TYPE_CHECK         = "smaller_type_check";
            const string BASIC_RUNTIME_CHECK        = "basic_runtime_check";
            const string RUNTIME_LIBRARY            = "runtime_library";
            const string STRUCT_ALIGNMENT           = "struct_alignment";
            const string BUFFER_SECURITY_CHECK      = "buffer_security_check";
            const string FUNCTION_LINKING           = "function_linking";
            const string ENHANCED_INSTR_SET         = "enhanced_instr_set";

            /// <summary>
            /// Spellings for basicRuntimeCheckOption. "Both" corresponds to runtimeBasicCheckAll.
            /// </summary>
            const string CHECK_BOTH                 = "Both";
            const string CHECK_STACK_FRAMES         = "StackFrames";
            const string CHECK_VARS                 = "UninitializedVariables";
            const string CHECK_NONE                 = "None";

            /// <summary>
            /// Runtime library spellings. The getter and setter below use the four multithreaded
            /// ones.
            /// </summary>
            const string MULTITHREADED              = "Multithreaded";
            const string MULTITHREADED_DEBUG        = "MultithreadedDebug";
            const string MULTITHREADED_DLL          = "MultithreadedDLL";
            const string MULTITHREADED_DLL_DEBUG    = "MultithreadedDebugDLL";
            const string SINGLETHREADED             = "SingleThreaded";
            const string SINGLETHREADED_DEBUG       = "SingleThreadedDebug";

            /// <summary>
            /// Struct alignment spellings. "Default" is the text written for alignNotSet and for
            /// any unmatched value.
            /// </summary>
            const string ON_1_BYTE                  = "On1Byte";
            const string ON_2_BYTES                 = "On2Bytes";
            const string ON_4_BYTES                 = "On4Bytes";
            const string ON_8_BYTES                 = "On8Bytes";
            const string ON_16_BYTES                = "On16Bytes";
            const string NOT_SET                    = "Default";

            /// <summary>
            /// Enhanced instruction set spellings. "NotSet" is the text the setter writes when
            /// neither SIMD option is chosen.
            /// </summary>
            const string INSTR_NOT_SET              = "NotSet";
            const string SIMD                       = "SIMD";
            const string SIMD_2                     = "SIMD2";



            public CodeGenerationSection(Group g)
                : base(g)
            {
            }
            /// <summary>
            /// Code generation booleans, each stored under its own key through getBool/setBool.
            /// </summary>
            public bool stringPooling
            {
                get { return getBool(STRING_POOLING); }
                set { setBool(STRING_POOLING, value); }
            }
            public bool minimalRebuild
            {
                get { return getBool(MINIMAL_REBUILD); }
                set { setBool(MINIMAL_REBUILD, value); }
            }
            public bool exceptionHandling
            {
                get { return getBool(ENABLE_EXCEPTIONS); }
                set { setBool(ENABLE_EXCEPTIONS, value); }
            }
            public bool smallerTypeCheck
            {
                get { return getBool(SMALLER_TYPE_CHECK); }
                set { setBool(SMALLER_TYPE_CHECK, value); }
            }
            /// <summary>
            /// Maps four runtime-check spellings to basicRuntimeCheckOption values.
            /// </summary>
            public basicRuntimeCheckOption basicRuntimeChecks
            {
                get
                {
                    String str = this[BASIC_RUNTIME_CHECK];
                    if (str.Equals(CHECK_BOTH))
                        return basicRuntimeCheckOption.runtimeBasicCheckAll;
                    if (str.Equals(CHECK_NONE))
                        return basicRuntimeCheckOption.runtimeBasicCheckNone;
                    if (str.Equals(CHECK_STACK_FRAMES))
                        return basicRuntimeCheckOption.runtimeCheckStackFrame;
                    if (str.Equals(CHECK_VARS))
                        return basicRuntimeCheckOption.runtimeCheckUninitVariables;
                    // Unknown text reads as runtimeBasicCheckNone, the same value as the explicit
                    // "None" spelling.
                    return basicRuntimeCheckOption.runtimeBasicCheckNone;
                }
                // Separate ifs. Only the four handled values write, and any other value leaves the
                // stored text unchanged.
                set
                {
                    if (value == basicRuntimeCheckOption.runtimeBasicCheckAll)
                        this[BASIC_RUNTIME_CHECK] = CHECK_BOTH;
                    if (value == basicRuntimeCheckOption.runtimeBasicCheckNone)
                        this[BASIC_RUNTIME_CHECK] = CHECK_NONE;
                    if (value == basicRuntimeCheckOption.runtimeCheckStackFrame)
                        this[BASIC_RUNTIME_CHECK] = CHECK_STACK_FRAMES;
                    if (value == basicRuntimeCheckOption.runtimeCheckUninitVariables)
                        this[BASIC_RUNTIME_CHECK] = CHECK_VARS;
                }
            }
            /// <summary>
            /// Maps the four multithreaded runtime library spellings to runtimeLibraryOption
            /// values.
            /// </summary>
            public runtimeLibraryOption runtimeLibrary
            {
                get
                {
                    String str = this[RUNTIME_LIBRARY];
                    if (str.Equals(MULTITHREADED))
                        return runtimeLibraryOption.rtMultiThreaded;
                    if (str.Equals(MULTITHREADED_DEBUG))
                        return runtimeLibraryOption.rtMultiThreadedDebug;
                    if (str.Equals(MULTITHREADED_DLL))
                        return runtimeLibraryOption.rtMultiThreadedDLL;
                    if (str.Equals(MULTITHREADED_DLL_DEBUG))
                        return runtimeLibraryOption.rtMultiThreadedDebugDLL;
                    // Unknown text, including the SingleThreaded spellings, reads as
                    // rtMultiThreadedDebugDLL.
                    return runtimeLibraryOption.rtMultiThreadedDebugDLL;
                }
                // Only the four multithreaded options write text. Any other runtimeLibraryOption
                // leaves the existing value in place.
                set
                {
                    if (value == runtimeLibraryOption.rtMultiThreaded)
                        this[RUNTIME_LIBRARY] = MULTITHREADED;
                    if (value == runtimeLibraryOption.rtMultiThreadedDebug)
                        this[RUNTIME_LIBRARY] = MULTITHREADED_DEBUG;
                    if (value == runtimeLibraryOption.rtMultiThreadedDebugDLL)
                        this[RUNTIME_LIBRARY] = MULTITHREADED_DLL_DEBUG;
                    if (value == runtimeLibraryOption.rtMultiThreadedDLL)
                        this[RUNTIME_LIBRARY] = MULTITHREADED_DLL;
                }
            }
            /// <summary>
            /// Maps the alignment spellings to structMemberAlignOption values, from one byte up to
            /// sixteen bytes.
            /// </summary>
            public structMemberAlignOption structMemberAlignment
            {
                get
                {
                    String str = this[STRUCT_ALIGNMENT];
                    if (str.Equals(ON_1_BYTE))
                        return structMemberAlignOption.alignSingleByte;
                    if (str.Equals(ON_2_BYTES))
                        return structMemberAlignOption.alignTwoBytes;
                    if (str.Equals(ON_4_BYTES))
                        return structMemberAlignOption.alignFourBytes;
                    if (str.Equals(ON_8_BYTES))
                        return structMemberAlignOption.alignEightBytes;
                    if (str.Equals(ON_16_BYTES))
                        return structMemberAlignOption.alignSixteenBytes;
                    // "Default", and any text not listed above, reads as alignNotSet.
                    return structMemberAlignOption.alignNotSet;
                }
                // Unlike the independent-if setters, this one always writes. str starts as
                // "Default", so an unmatched value stores "Default" and reads back as alignNotSet.
                set
                {
                    String str = NOT_SET;
                    if (value == structMemberAlignOption.alignSingleByte)
                        str = ON_1_BYTE;
                    if (value == structMemberAlignOption.alignTwoBytes)
                        str = ON_2_BYTES;
                    if (value == structMemberAlignOption.alignFourBytes)
                        str = ON_4_BYTES;
                    if (value == structMemberAlignOption.alignEightBytes)
                        str = ON_8_BYTES;
                    if (value == structMemberAlignOption.alignSixteenBytes)
                        str = ON_16_BYTES;
                    if (value == structMemberAlignOption.alignNotSet)
                        str = NOT_SET;
                    this[STRUCT_ALIGNMENT] = str;
                }
            }
            /// <summary>
            /// Booleans stored under buffer_security_check and function_linking.
            /// </summary>
            public bool bufferSecurityCheck
            {
                get { return getBool(BUFFER_SECURITY_CHECK); }
                set { setBool(BUFFER_SECURITY_CHECK, value); }
            }
            public bool enableFunctionLevelLinking
            {
                get { return getBool(FUNCTION_LINKING); }
                set { setBool(FUNCTION_LINKING, value); }
            }
            /// <summary>
            /// Maps SIMD and SIMD2 text to enhancedInstructionSetType values, with NotSet as the
            /// fallback.
            /// </summary>
            public enhancedInstructionSetType enhancedInstructionSet
            {
                get
                {
                    String str = this[ENHANCED_INSTR_SET];
                    if (str.Equals(SIMD))
                        return enhancedInstructionSetType.enhancedInstructionSetTypeSIMD;
                    if (str.Equals(SIMD_2))
                        return enhancedInstructionSetType.enhancedInstructionSetTypeSIMD2;
                    // "NotSet", and any other text, reads as enhancedInstructionSetTypeNotSet.
                    return enhancedInstructionSetType.enhancedInstructionSetTypeNotSet;
                }
                set
                {
                    // Always writes. Any value other than the two SIMD options, including NotSet
                    // itself, stores "NotSet".
                    String str = INSTR_NOT_SET;
                    if (value == enhancedInstructionSetType.enhancedInstructionSetTypeSIMD)
                        str = SIMD;
                    if (value == enhancedInstructionSetType.enhancedInstructionSetTypeSIMD2)
                        str = SIMD_2;
                    this[ENHANCED_INSTR_SET] = str;
                }
            }
        }
        /// <summary>
        /// Language conformance settings. All five are booleans stored through getBool/setBool.
        /// </summary>
        public class LanguageSection : Section
        {
            /// <summary>
            /// Keys in the language child group, one per boolean property below.
            /// </summary>
            const string DISABLE_LANG_EXT   = "disable_lang_ext";
            const string DEF_CHAR_UNSIGNED  = "def_char_unsigned";
            const string WCHAR_BUILTIN      = "wchar_builtin";
            const string FORCE_LOOP         = "force_loop";
            const string RTTI               = "rtti";

            public LanguageSection(Group g)
                : base(g)
            {
            }
            public bool disableLanguageExtensions
            {
                get { return getBool(DISABLE_LANG_EXT); }
                set { setBool(DISABLE_LANG_EXT, value); }
            }
            public bool defaultCharUnsigned
            {
                get { return getBool(DEF_CHAR_UNSIGNED); }
                set { setBool(DEF_CHAR_UNSIGNED, value); }
            }
            public bool wcharBuiltin
            {
                get { return getBool(WCHAR_BUILTIN); }
                set { setBool(WCHAR_BUILTIN, value); }
            }
            public bool forceForLoopConformance
            {
                get { return getBool(FORCE_LOOP); }
                set { setBool(FORCE_LOOP, value); }
            }
            public bool rtti
            {
                get { return getBool(RTTI); }
                set { setBool(RTTI, value); }
            }
        }
        /// <summary>
        /// Precompiled header settings: the create/use mode plus two plain text entries.
        /// </summary>
        public class PrecompiledHeadersSection : Section
        {
            /// <summary>
            /// create_use holds the mode text, while the other two keys hold file names as raw
            /// text.
            /// </summary>
            const String CREATE_USE         = "create_use";
            const String CREATE_THROUGH     = "create_through";
            const string PRECOMPILED_HEADER = "precompiled_header";

            /// <summary>
            /// Mode spellings. The getter and setter use only NotUsing, UsePrecompiledHeaders and
            /// CreatePrecompiledHeaders.
            /// </summary>
            const String AUTO_GENERATE      = "AutoGenerate";
            const String USE_PCH            = "UsePrecompiledHeaders";
            const String NOT_USE            = "NotUsing";
            const String CREATE_PCH         = "CreatePrecompiledHeaders";

            public PrecompiledHeadersSection(Group g)
                : base(g)
            {
            }
            /// <summary>
            /// Maps the mode text to a pchOption, with pchNone as the fallback.
            /// </summary>
            public pchOption pch
            {
                get
                {
                    String str = this[CREATE_USE];
                    if (str.Equals(NOT_USE))
                        return pchOption.pchNone;
                    if (str.Equals(USE_PCH))
                        return pchOption.pchUseUsingSpecific;
                    if (str.Equals(CREATE_PCH))
                        return pchOption.pchCreateUsingSpecific;
                    // Unmatched text, such as "AutoGenerate", reads as pchNone, the same as
                    // "NotUsing".
                    return pchOption.pchNone;
                }
                // Any value other than pchUseUsingSpecific or pchCreateUsingSpecific is stored as
                // NotUsing, which the getter maps back to pchNone.
                set
                {
                    String str = NOT_USE;
                    if (value == pchOption.pchUseUsingSpecific)
                        str = USE_PCH;
                    if (value == pchOption.pchCreateUsingSpecific)
                        str = CREATE_PCH;
                    this[CREATE_USE] = str;
                }
            }
            /// <summary>
            /// Header name text passed through unchanged under create_through.
            /// </summary>
            public String precompiledHeaderThrough
            {
                get { return this[CREATE_THROUGH]; }
                set { this[CREATE_THROUGH] = value; }
            }
            /// <summary>
            /// Precompiled header file path passed through unchanged under precompiled_header.
            /// </summary>
            public String precompiledHeaderFile
            {
                get { return this[PRECOMPILED_HEADER]; }
                set { this[PRECOMPILED_HEADER] = value; }
            }
        }
        /// <summary>
        /// Output file settings: the assembler listing mode, a boolean for attributed source, and
        /// three file names stored as text.
        /// </summary>
        public class OutputFilesSection : Section
        {
            const String EXPAND_ATTR        = "expand_attr";
            const String ASSEMBLER_OUTPUT   = "assembler_output";
            const String ASM_LIST_LOCATION  = "asm_list_location";
            const String OBJECT_FILE_NAME   = "object_filename";
            const String PDB                = "pdb";

            /// <summary>
            /// Listing spellings. "NoListing" is both the setter's default and what asmListingNone
            /// becomes.
            /// </summary>
            const String NO_LISTING         = "NoListing";
            const String ASSEMBLER_ONLY     = "AssemblerOnlyListing";
            const String MACHINE_CODE_AND_SOURCE = "AssemblyMachineCodeAndSource";
            const string ASM_WITH_MACHINE_CODE = "AssemblyWithMachineCode";
            const string ASM_WITH_SOURCE_CODE = "AssemblyWithSourceCode";

            public OutputFilesSection(Group g)
                : base(g)
            {
            }
            public bool expandAttributedSource
            {
                get { return getBool(EXPAND_ATTR); }
                set { setBool(EXPAND_ATTR, value); }
            }
            /// <summary>
            /// Maps four listing spellings to asmListingOption values.
            /// </summary>
            public asmListingOption asmOutput
            {
                get
                {
                    String str = this[ASSEMBLER_OUTPUT];
                    if (str.Equals(ASSEMBLER_ONLY))
                        return asmListingOption.asmListingAssemblyOnly;
                    if (str.Equals(MACHINE_CODE_AND_SOURCE))
                        return asmListingOption.asmListingAsmMachineSrc;
                    if (str.Equals(ASM_WITH_MACHINE_CODE))
                        return asmListingOption.asmListingAsmMachine;
                    if (str.Equals(ASM_WITH_SOURCE_CODE))
                        return asmListingOption.asmListingAsmSrc;
                    // "NoListing", and any text not matched above, reads as asmListingNone.
                    return asmListingOption.asmListingNone;
                }
                // Always writes. str starts as "NoListing", so asmListingNone or any unhandled
                // value stores "NoListing".
                set
                {
                    String str = NO_LISTING;
                    if (value == asmListingOption.asmListingAsmMachine)
                        str = ASM_WITH_MACHINE_CODE;
                    if (value == asmListingOption.asmListingAsmMachineSrc)
                        str = MACHINE_CODE_AND_SOURCE;
                    if (value == asmListingOption.asmListingAsmSrc)
                        str = ASM_WITH_SOURCE_CODE;
                    if (value == asmListingOption.asmListingAssemblyOnly)
                        str = ASSEMBLER_ONLY;
                    this[ASSEMBLER_OUTPUT] = str;
                }
            }
            /// <summary>
            /// File location and name settings passed through as raw text, with no path checks.
            /// </summary>
            public String asmListingLocation
            {
                get { return this[ASM_LIST_LOCATION]; }
                set { this[ASM_LIST_LOCATION] = value; }
            }
            public String objectFileName
            {
                get { return this[OBJECT_FILE_NAME]; }
                set { this[OBJECT_FILE_NAME] = value; }
            }
            public String pdbFileName
            {
                get { return this[PDB]; }
                set { this[PDB] = value; }
            }
        }
        /// <summary>
        /// Browse information settings: the level of browse info and the browse file name.
        /// </summary>
        public class BrowseInformationSection : Section
        {
            /// <summary>
            /// ENABLE is resolved in this section's own child group, separate from the optimization
            /// section's key of the same spelling.
            /// </summary>
            const String ENABLE         = "enable";
            const String BROWSE_FILE    = "browse_file";

            const String NONE_BROWSE    = "None";
            const String INCLUDE_ALL    = "IncludeAll";
            const String NO_LOCAL       = "NoLocalSymbols";
            
            public BrowseInformationSection(Group g)
                : base(g)
            {
            }
            public browseInfoOption browseInfo
            {
                get
                {
                    // IncludeAll and NoLocalSymbols map to their options, and any other text reads
                    // as brInfoNone.
                    String str = this[ENABLE];
                    if (str.Equals(INCLUDE_ALL))
                        return browseInfoOption.brAllInfo;
                    if (str.Equals(NO_LOCAL))
                        return browseInfoOption.brNoLocalSymbols;
                    return browseInfoOption.brInfoNone;
                }
                set
                {
                    // Always writes. brInfoNone, or any other unhandled value, stores "None".
                    String str = NONE_BROWSE;
                    if (value == browseInfoOption.brAllInfo)
                        str = INCLUDE_ALL;
                    if (value == browseInfoOption.brNoLocalSymbols)
                        str = NO_LOCAL;
                    this[ENABLE] = str;
                }
            }
            /// <summary>
            /// Browse file name passed through as raw text.
            /// </summary>
            public String browseFile
            {
                get { return this[BROWSE_FILE]; }
                set { this[BROWSE_FILE] = value; }
            }
        }
        /// <summary>
        /// Advanced compiler settings: calling convention, compile-as mode, raw text lists and two
        /// booleans.
        /// </summary>
        public class AdvancedSection : Section
        {
            const String CALL_CONVENTION = "call_convention";
            const string COMPILE_AS = "compile_as";
            const String DISABLE_WARNINGS = "disable_warnings";
            const string FORCE_INCLUDES = "force_includes";
            const string FORCE_USING = "force_using";
            const String SHOW_INCLUDES = "show_includes";
            const String UNDEFINE = "undefine";
            const String UNDEFINE_ALL = "undefine_all";
            const String COMMAND_LINE = "command_line";

            /// <summary>
            /// Calling convention spellings, stored in lowercase and matched case-sensitively.
            /// </summary>
            const String CDECL = "cdecl";
            const String FASTCALL = "fastcall";
            const String STDCALL = "stdcall";

            /// <summary>
            /// Compile-as spellings. "Default" and unmatched text both read as compileAsDefault.
            /// </summary>
            const String COMPILE_AS_C = "CompileAsC";
            const String COMPILE_AS_CPP = "CompileAsCpp";
            const String COMPILE_AS_DEFAULT = "Default";

            public AdvancedSection(Group g)
                : base(g)
            {
            }
 
            /// <summary>
            /// Maps fastcall and stdcall explicitly. Every other stored text reads as
            /// callConventionCDecl.
            /// </summary>
            public callingConventionOption callingConvention
            {
                get {
                    // Needs a non-null string, as Equals is called on it.
                    String str = this[CALL_CONVENTION];
                    if (str.Equals(FASTCALL))
                        return callingConventionOption.callConventionFastCall;
                    if (str.Equals(STDCALL))
                        return callingConventionOption.callConventionStdCall;
                    return callingConventionOption.callConventionCDecl;
                }
                set
                {
                    // Always writes. str starts empty, so a value outside the three handled
                    // options stores empty text, which the getter reads as callConventionCDecl.
                    String str = "";
                    if (value == callingConventionOption.callConventionCDecl)
                        str = CDECL;
                    if (value == callingConventionOption.callConventionFastCall)
                        str = FASTCALL;
                    if (value == callingConventionOption.callConventionStdCall)
                        str = STDCALL;
                    this[CALL_CONVENTION] = str;
                }
            }
            /// <summary>
            /// Maps CompileAsC and CompileAsCpp, with compileAsDefault as the fallback.
            /// </summary>
            public CompileAsOptions compileAs
            {
                get
                {
                    String str = this[COMPILE_AS];
                    if (str.Equals(COMPILE_AS_C))
                        return CompileAsOptions.compileAsC;
                    if (str.Equals(COMPILE_AS_CPP))
                        return CompileAsOptions.compileAsCPlusPlus;
                    return CompileAsOptions.compileAsDefault;
                }
                set
                {
                    // Starts empty and always writes. An unhandled CompileAsOptions value stores
                    // empty text, which reads back as compileAsDefault.
                    String str = "";
                    if (value == CompileAsOptions.compileAsDefault)
                        str = COMPILE_AS_DEFAULT;
                    if (value == CompileAsOptions.compileAsC)
                        str = COMPILE_AS_C;
                    if (value == CompileAsOptions.compileAsCPlusPlus)
                        str = COMPILE_AS_CPP;
                    this[COMPILE_AS] = str;
                }
            }
            /// <summary>
            /// Raw text settings passed through unchanged. Any list format inside them is up to the
            /// caller.
            /// </summary>
            public String disableSpecificWarnings
            {
                get { return this[DISABLE_WARNINGS]; }
                set { this[DISABLE_WARNINGS] = value; }
            }
            public String forceIncludes
            {
                get { return this[FORCE_INCLUDES]; }
                set { this[FORCE_INCLUDES] = value; }
            }
            public String forceUsing
            {
                get { return this[FORCE_USING]; }
                set { this[FORCE_USING] = value; }
            }
            /// <summary>
            /// Boolean stored under show_includes.
            /// </summary>
            public bool showIncludes
            {
                get { return getBool(SHOW_INCLUDES); }
                set { setBool(SHOW_INCLUDES, value); }
            }
            public String undefinePreprocessorDefinitions
            {
                get { return this[UNDEFINE]; }
                set { this[UNDEFINE] = value; }
            }
            /// <summary>
            /// Boolean stored under undefine_all, separate from the undefine text above.
            /// </summary>
            public bool undefineAll
            {
                get { return getBool(UNDEFINE_ALL); }
                set { setBool(UNDEFINE_ALL, value); }
            }
            /// <summary>
            /// Extra command-line text passed through unchanged under command_line.
            /// </summary>
            public String additionalCommandLine
            {
                get { return this[COMMAND_LINE]; }
                set { this[COMMAND_LINE] = value; }
            }
        }
  }
}
