using System;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;

namespace Dalvelix.AnyUnit.CodeGenerator {

	/// <summary>A simple templating engine. Can replace variables in templates</summary>
	public class RenderingEngine {
		private const string PROJECT_NAME_VAR = "PROJECT_NAME";
		private const string SUITE_NAME_VAR = "SUITE_NAME";
		private const string TEST_CASE_NAME_VAR = "TEST_CASE_NAME";
		private const string ITERATE_PREFIX = "ITERATE_";
		private const string FORSUITE_PREFIX = "FORSUITE_";

		private TextReader m_input = null;

		/// <summary>Constructs the RenderingEngine object</summary>
		public RenderingEngine(TextReader inputStream) {
			m_input = inputStream;
		}

		/// <summary>Renders the whole template. Replaces all defined variables</summary>
		/// <param name="outStream">Rendering result is stored here</param>
		/// <param name="vars">Set of defined variables for replacing</param>
		public ArrayList render(TextWriter outStream, VariableSet vars) {
			ArrayList notFound = new ArrayList();
			string templateStr = m_input.ReadToEnd();
			foreach (string varName in vars) {
				string regVarName = @"\$" + varName + @"\$";
				string regVarVal = vars[varName];
				// A null value leaves its placeholder in place; '$' in a value is doubled so it is
				// inserted as written.
				if (regVarVal != null) {
					Regex reg = new Regex(regVarName, RegexOptions.IgnoreCase);
					templateStr = reg.Replace(templateStr, regVarVal.Replace("$", "$$"));
				}
			}
			// ITERATE_/FORSUITE_ placeholders left after substitution are reported as undefined
			// and blanked; only letters and underscores are matched.
			Regex regIterMarkers = new Regex(@"\$" + ITERATE_PREFIX + @"(?<varName>[A-Z_]+)\$", RegexOptions.IgnoreCase);
			MatchCollection itVarNames = regIterMarkers.Matches(templateStr);
			foreach (Match m in itVarNames) {
				if (m.Success) {
					notFound.Add(ITERATE_PREFIX + m.Groups["varName"].Value);
				}				
			}
			templateStr = regIterMarkers.Replace(templateStr, "");

			Regex regFrSuiteMarkers = new Regex(@"\$" + FORSUITE_PREFIX + @"(?<varName>[A-Z_]+)\$", RegexOptions.IgnoreCase);
			itVarNames = regFrSuiteMarkers.Matches(templateStr);
			foreach (Match m in itVarNames) {
				if (m.Success) {
					notFound.Add(FORSUITE_PREFIX + m.Groups["varName"].Value);
				}	
			}
			templateStr = regFrSuiteMarkers.Replace(templateStr, "");

			outStream.Write(templateStr);
			outStream.Flush();
			// The writer is closed here, so callers must not write to it afterwards.
			outStream.Close();
			return notFound;
		} 
	}
}
