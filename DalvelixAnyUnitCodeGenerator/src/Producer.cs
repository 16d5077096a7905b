using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace Dalvelix.AnyUnit.CodeGenerator {

	/// <summary>Class to generate and modify code files (templates) from the layout using the 
	/// specified variable set (SuiteInformation)</summary>
	public class Producer {
		/// <summary>Prefix for case template marker</summary>
		public string markerPrefix {
			get { return m_markerPrefix; } 
			set { m_markerPrefix = value;}
		}
		/// <summary>Prefix for suite template marker</summary>
		public string markerSuitePrefix {
			get { return m_markerSuitePrefix; } 
			set { m_markerSuitePrefix = value;}
		}

		/// <summary>
		/// Marker lines must begin with exactly this text to be found again; setVbMarkers swaps the
		/// comment sign for Visual Basic.
		/// </summary>
		private string m_markerPrefix = "// ! DO NOT MODIFY OR MOVE - DALVELIX ANYUNIT TEST CASE TEMPLATE MARKER: ";
		private string m_markerSuitePrefix = "// ! DO NOT MODIFY OR MOVE - DALVELIX ANYUNIT TEST SUITE TEMPLATE MARKER: ";
		
		private Layout m_layout = null;

		/// <summary>Constructs the new producer object with given layout</summary>
		public Producer(Layout projectLayout) {
			m_layout = projectLayout;
		}
		public void setVbMarkers() {
			m_markerPrefix = "' ! DO NOT MODIFY OR MOVE - DALVELIX ANYUNIT TEST CASE TEMPLATE MARKER: ";
			m_markerSuitePrefix = "' ! DO NOT MODIFY OR MOVE - DALVELIX ANYUNIT TEST SUITE TEMPLATE MARKER: ";
		}

		/// <summary> Generate specified code structure from the layout. </summary>
		/// <param name="destDir">Where to put the generated code files</param>
		/// <param name="projectFiles">All files in the destination project (required by layout)</param>
		/// <param name="projectName">The name of the tested project</param>
		/// <param name="suiteInfo">Specified test suite containing all information needed to generate code</param>
		public Result addTestSuite(string destDir, ArrayList projectFiles, string projectName, SuiteInformation suiteInfo) {
			if (!Directory.Exists(destDir)) {
				Directory.CreateDirectory(destDir);
			}
			ArrayList suiteFiles = getSuiteFiles(m_layout.allFiles);
			VariableSet vars = getVariableSet(projectName, suiteInfo);
			Result res = renderFiles(destDir, vars, suiteFiles, false);
			// Existing project files are updated only when the suite's files were made.
			if (res.status) {
				Result res2 = updateForSuite(projectFiles, projectName, suiteInfo);
				res.merge(res2);
			}
			return res;
		}
		/// <summary>Updates the codefiles after new testsuite has been added.</summary>
		/// <param name="fileNames">Files to update</param>
		/// <param name="projectName">The name of the tested project</param>
		/// <param name="suiteInfo">The suite which has been added</param>
		private Result updateForSuite(ArrayList fileNames, string projectName, SuiteInformation suiteInfo) {
			Result res = new Result();
			VariableSet vars = getVariableSet(projectName, suiteInfo);
			// Each file is buffered whole in memory and rewritten only if at least one marker was
			// replaced, in the encoding it was read in, so its text and any BOM are kept.
			foreach (string file in fileNames) {
				bool append = false;
				StringWriter resultWriter = new StringWriter(); 
				StreamReader rd = new StreamReader(file, new UTF8Encoding(false));
				Encoding encoding;
				try {
					string line = rd.ReadLine();
					encoding = rd.CurrentEncoding;
					while (line != null) {
						if (!RenderingEngineUtil.isSuiteMarker(line, markerSuitePrefix)) {
							resultWriter.WriteLine(line);
						} else {
							Marker m = RenderingEngineUtil.getSuiteMarker(line, markerSuitePrefix);
							if (vars.hasVar(m.var)) {
								string val = vars[m.var];
								// The value already ends with a fresh marker, so the replaced
								// marker survives for the next insertion.
								resultWriter.WriteLine(val);
								append = true;
							} else {
								res.addUserMessage("Test producer: Can not find .suite file for:" + m.var);
								resultWriter.WriteLine(line);
							}

						}
					
						line = rd.ReadLine();
					}
					rd.Close();
					if (append) {
						res.add(file);
					}
				} finally {
					if (rd != null) {
						rd.Dispose(); // Clean up if something bad happens
					}
				}
				if (append) {
					StreamWriter wr = null;
					try {
						wr = new StreamWriter(file, false, encoding);
						wr.Write(resultWriter.ToString());
						wr.Close();
					} catch (Exception e) {
						res.remove(file);
						res.addUserMessage("Test producer: Can not write " + file + ": " + e.Message);
					} finally {
						if (wr != null) {
							wr.Close();
						}
					}
				}
			}
			return res;
		}
	
		/// <summary>Add testcase(s) to existing project - single method, class, etc.</summary>
		public Result addTestCase(ArrayList fileNames, string projectName, SuiteInformation suiteInfo, string defaultSuite) {
			Result res = new Result();
			VariableSet vars = getVariableSet(projectName, suiteInfo);
			foreach (string file in fileNames) {
				bool append = false;
				StringWriter resultWriter = new StringWriter(); 
				StreamReader rd = new StreamReader(file, new UTF8Encoding(false));
				Encoding encoding;
				try {
					string line = rd.ReadLine();
					encoding = rd.CurrentEncoding;
					while (line != null) {
						if (!RenderingEngineUtil.isMarker(line, markerPrefix)) {
							resultWriter.WriteLine(line);
						} else {
							Marker m = RenderingEngineUtil.getMarker(line, markerPrefix);
							// A named marker fires only for its own suite; an unnamed one only
							// when the suite is the default one.
							if ((m.suiteName != "" && m.suiteName != suiteInfo.name) || (m.suiteName == "" && suiteInfo.name != defaultSuite)) {
								resultWriter.WriteLine(line);
							} else if (vars.hasVar(m.var)) {
								string val = vars[m.var];
								resultWriter.WriteLine(val);
								append = true;
							} else {
								res.addUserMessage("Test producer: Can not find template file for:" + m.var);
								resultWriter.WriteLine(line);
							}

						}
					
						line = rd.ReadLine();
					}
					rd.Close();
					if (append) {
						res.add(file);
					}
				} finally {
					if (rd != null) {
						rd.Dispose(); // Clean up if something bad happens
					}
				}
				if (append) {
					StreamWriter wr = null;
					try {
						wr = new StreamWriter(file, false, encoding);
						wr.Write(resultWriter.ToString());
						wr.Close();
					} catch (Exception e) {
						res.remove(file);
						res.addUserMessage("Test producer: Can not write " + file + ": " + e.Message);
					} finally {
						if (wr != null) {
							wr.Close();
						}
					}

				}
			}
			return res;
		}

		/// <summary>Generates an new file from the template containing testcase defined by suiteInfo</summary>
		public Result produceProject(ProjectInformation projectInfo) {
			if (!Directory.Exists(projectInfo.projectDir)) {
				Directory.CreateDirectory(projectInfo.projectDir);
			}
			ArrayList nonSuiteFiles = getNonSuiteFiles(m_layout.allFiles);
			ArrayList suiteFiles = getSuiteFiles(m_layout.allFiles);

			// first render non suite specific files for non suite specific variables
			VariableSet vars = getVariableSet(projectInfo.name, null);
			Result res = renderFiles(projectInfo.projectDir, vars, nonSuiteFiles, true);

			// Each suite's aggregates are spliced into every file produced so far, so earlier
			// suites' files receive later suites too.
			foreach (SuiteInformation si in projectInfo.suites.Values) {
				// now render suite specific files
				vars = getVariableSet(projectInfo.name, si);
				Result res2 = renderFiles(projectInfo.projectDir, vars, suiteFiles, true);
			
				// now update the aggregate collections
				res.merge(updateForSuite(new ArrayList(res), projectInfo.name, si));
				res.merge(res2);
			}
			return res;
		}

		private ArrayList getSuiteFiles(IEnumerable files) {
			ArrayList suiteFiles = new ArrayList();
			foreach (string s in files) {
				if (isSuiteFile(s)) {
					suiteFiles.Add(s);
				}
			}
			return suiteFiles;
		}
		private ArrayList getNonSuiteFiles(IEnumerable files) {
			ArrayList nonSuiteFiles = new ArrayList();
			foreach (string s in files) {
				if (!isSuiteFile(s)) {
					nonSuiteFiles.Add(s);
				}
			}
			return nonSuiteFiles;
		}
		private bool isSuiteFile(string fName) {
			Regex reg = new Regex(@"\$SUITE_NAME\$", RegexOptions.IgnoreCase);
			return reg.Match(fName).Success;
		}

		private Result renderFiles(string destDir, VariableSet vars, IEnumerable files, bool overwrite) {
			Result res = new Result();
			
			foreach (string file in files) {
				string outName = getOutputFileName(Path.GetFileName(file), vars);
				string outFile = Path.Combine(destDir, outName);
				// Without overwrite, one existing output aborts the call and deletes the files
				// this call already wrote.
				if (!overwrite && File.Exists(outFile)) {
					res.addUserMessage("File " + outFile + " already exists. Adding test suite was canceled.");
					res.status = false;
					// Iterates over a copy because remove changes the collection.
					foreach (string f in new ArrayList(res)) {
						try {
							File.Delete(f);
							res.remove(f);
						}  catch {}
					}
					return res;
				}
				StreamReader rd = new StreamReader(file, Encoding.ASCII);
				StreamWriter wr = new StreamWriter(outFile);
				RenderingEngine re = new RenderingEngine(rd);
				ArrayList varsNotFound = re.render(wr, vars);
			
				res.add(outFile);
				foreach (string s in varsNotFound) {
					res.addUserMessage("Test Producer: Variable " + s + " is not defined. It was replaced by empty string.");
				}

				rd.Close();
				wr.Close();
			}
			return res;
		}

		/// <summary>Retrieves the defined variables for specified test suite. Maps the symbols
		/// according to the newly generated test code</summary>
		public VariableSet getVariableSet(string projectName, SuiteInformation suiteInfo) {
			VariableSet vars = new VariableSet();
			// Basic variables go in first so the fragments rendered below can use them.
			vars["PROJECT_NAME"] = projectName;
			if (suiteInfo != null) {
				vars["SUITE_NAME"] = suiteInfo.name;
			}
			VariableSet res = new VariableSet(vars); 
			if (m_layout != null) {
				if (suiteInfo != null) {
					string[] tmpls = m_layout.templates;
					foreach (string tmpl in tmpls) {
						string val = createAggregateVariable(tmpl, vars, suiteInfo);
						string markVar = "ITERATE_" + tmpl; 
						// A new marker is appended after the generated cases so later additions
						// insert below them.
						val += RenderingEngineUtil.createMarkerString(markVar, suiteInfo.name, this.markerPrefix);
						res[markVar] = val;
					}
				}
				string[] suiteTmpls = m_layout.suiteTemplates;
				foreach (string tmpl in suiteTmpls) {
					// Without a suite only the marker is emitted, keeping the insertion point in
					// place.
					string val = (suiteInfo != null) ? createSuiteAggregateVariable(tmpl, vars) : "";
					string markVar = "FORSUITE_" + tmpl; 
					val += RenderingEngineUtil.createSuiteMarkerString(markVar, markerSuitePrefix);
					res[markVar] = val;
				}
			}
			return res;
		}
		
		private string createAggregateVariable(string tmplName, VariableSet vars, SuiteInformation suiteInfo) {
			StringBuilder result = new StringBuilder();
			foreach (TestCaseInformation tci in suiteInfo.allTestCases) {
				// The template is re-read for each case; with no cases the variable is empty.
				RenderingEngine rd = new RenderingEngine(new StringReader(m_layout.template(tmplName)));
				StringWriter wr = new StringWriter();
				VariableSet myVars = new VariableSet(vars);
				myVars["TEST_CASE_NAME"] = tci.name;
				rd.render(wr, myVars);
				result.Append(wr.ToString());
			}
			return result.ToString();
		}

		private string createSuiteAggregateVariable(string suiteTmplName, VariableSet vars) {
			RenderingEngine rd = new RenderingEngine(new StringReader(m_layout.suite_template(suiteTmplName)));
			StringWriter wr = new StringWriter();
			rd.render(wr, vars);
			return wr.ToString();
		}

		private string getOutputFileName(string fileName, VariableSet vars) {
			string fname = fileName;
			foreach (string varName in vars) {
				// Variable names are inserted into the pattern unescaped, and matching ignores
				// case.
				Regex reg = new Regex(@"\$" + varName + @"\$", RegexOptions.IgnoreCase);
				fname = reg.Replace(fname, vars[varName].Replace("$", "$$"));
			}
			return fname;
		}

		private string createNewFilePath(string fileName) {
			string dirName = Path.GetDirectoryName(fileName);
			string fNameNw = Path.GetFileNameWithoutExtension(fileName);
			string ext = Path.GetExtension(fileName);
			fNameNw = fNameNw + "_new" + ext;
			return Path.Combine(dirName, fNameNw);
		}

		/// <summary>Class containing the names of the (newly generated) output files and 
		/// the possible messages which can be reported to the user about the code generation</summary>
		public class Result: ICollection {
			private ArrayList m_result_files = new ArrayList();
			private ArrayList m_messages = new ArrayList();
			private bool m_status = true;
			public Result() {
			}
		
			public void add(string fileName) {
				// Duplicate file names are ignored, so merge never double-counts.
				if (!m_result_files.Contains(fileName)) {
					m_result_files.Add(fileName);
				}
			}
			public void addUserMessage(string message) {
				m_messages.Add(message);
			}
			
			public ArrayList userMessages {
				get { return m_messages;}
			}

			/// <returns>Enumerator for files</returns>
			public IEnumerator GetEnumerator( ) {
				return m_result_files.GetEnumerator();
			}
			/// <summary>True if files were generated</summary>
			public bool status {
				get { return m_status;} set{ m_status = value;}
			}
			public void remove(string filename) {
				m_result_files.Remove(filename);
			}
			public void merge(Result r) {
				foreach (string s in r) {
					add(s);
				}
				ArrayList m = r.userMessages;
				foreach (string mess in m) {
					addUserMessage(mess);
				}
			}

			public bool IsSynchronized {
				get {return m_result_files.IsSynchronized;}
			}
			public int Count {
				get {return m_result_files.Count;}
			}
			public void CopyTo(Array array, int index) {
				m_result_files.CopyTo( array, index ); 
			}
			public object SyncRoot {
				get {return m_result_files.SyncRoot;}
			}

		}
	}
}
