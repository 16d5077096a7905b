namespace Dalvelix
{
    /// <summary>
    /// Describes a platform section in vcproj file.
    /// </summary>
    public class PlatformSection : Section
    {
        /// section name to picjup the configuration
        CompilerSection m_compiler_section = null;
        LinkerSection m_linker_section = null;
        LibrarianSection m_librarian_section = null;

        /// <summary>
        /// Unlike the linker and librarian sections, this constructor calls g.group directly, so a
        /// null group fails here rather than yielding null sub-sections.
        /// </summary>
        public PlatformSection(Group g)
            : base (g)
        {
            // Sub-section groups are looked up by the fixed names "compiler", "linker" and
            // "librarian".
            m_compiler_section = new CompilerSection(g.group("compiler"));
            m_linker_section = new LinkerSection(g.group("linker"));
            m_librarian_section = new LibrarianSection(g.group("librarian"));
        }

        public CompilerSection compilerSection
        {
            get { return m_compiler_section; }
        }

        public string name
        {
            get { return m_group.name; }
        }

        public LinkerSection linkerSection
        {
            get { return m_linker_section; }
        }

        public LibrarianSection librarianSection
        {
            get { return m_librarian_section; }
        }

        /// <summary>
        /// The placeholder that output-name getters return when no name is stored.
        /// </summary>
        public static string inheritFromProjectDefaults
        {
            get
            {
                return "<inherit from project defaults>";
            }
        }
    }
}
