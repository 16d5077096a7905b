// Stand-in for the IDE (Visual Studio's automation model host): the code model of a source file.
using System;
using System.IO;

namespace Studio
{
	/// <summary>
	/// A source file's code model. Only its Language is here; the scanner for classes, functions and
	/// namespaces (CodeElements, CodeElementFromPoint, Project.CodeModel) joins in its own partial file.
	/// </summary>
	public partial class FileCodeModelModel : Model
	{
		private ProjectItemModel m_item;
		private string m_language;

		public FileCodeModelModel(ProjectItemModel item, string language) : base(typeof(EnvDTE.FileCodeModel))
		{
			m_item = item;
			m_language = language;
		}

		public string Language { get { return m_language; } }
		public ProjectItemModel Parent { get { return m_item; } }

		/// <summary>
		/// The language of a source file by its extension; null for other files.
		/// </summary>
		public static string languageOf(string fileName)
		{
			switch (Path.GetExtension(fileName).ToLower())
			{
				case ".cs": return EnvDTE.CodeModelLanguageConstants.vsCMLanguageCSharp;
				case ".vb": return EnvDTE.CodeModelLanguageConstants.vsCMLanguageVB;
				case ".cpp": case ".cxx": case ".cc": case ".c": case ".h": case ".hpp": case ".hxx":
					return EnvDTE.CodeModelLanguageConstants.vsCMLanguageVC;
			}
			return null;
		}
	}
}
