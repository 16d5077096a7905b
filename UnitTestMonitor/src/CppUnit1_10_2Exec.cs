using System;
using System.IO;
using System.Xml;
using EnvDTE;
using Dalvelix;

namespace UnitTestMonitor
{
    /// <summary>
    /// Running 1.10.2 version of CppUnit
    /// </summary>
	[execute("CppUnit.1.10.2", VsProjectHelper.CPP_PROJECT_KIND)]
    public class CppUnit1_10_2Exec : IExec
    {
        /// <summary>
        /// Which stream minimal cppunit will output XML to
        /// </summary>
        private enum XmlIn
        {
            StdErr = 0,
            StdOut = 1
        }

        private const string TEST_RUN_TAG           = "TestRun";
        private const string FAILED_TESTS_TAG       = "FailedTests";
        private const string FAILED_TEST_TAG        = "FailedTest";
        private const string NAME_TAG               = "Name";
        private const string FAILURE_TYPE_TAG       = "FailureType";
        private const string LOCATION_TAG           = "Location";
        private const string FILE_TAG               = "File";
        private const string LINE_TAG               = "Line";
        private const string MESSAGE_TAG            = "Message";
        private const string SUCCESSFUL_TESTS_TAG   = "SuccessfulTests";
        private const string TEST_TAG               = "Test";

        /// <summary>
        /// Say something when we are running
        /// </summary>
        private EnvDTE._DTE m_appObject = null;

        /// <summary>
        /// Where is CppUnit exec's output goes
        /// </summary>
        private EnvDTE.OutputWindowPane m_pane = null;

        /// <summary>
        /// Configuration
        /// </summary>
        private XmlIn m_xmlin = XmlIn.StdErr;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appObject"></param>
        /// <param name="pane"></param>
        public CppUnit1_10_2Exec(EnvDTE._DTE appObject, EnvDTE.OutputWindowPane pane, string config)
        {
            this.m_appObject = appObject;
            this.m_pane = pane;

            // StdErr is the default; only a configuration with a cppunit_xml value of exactly
            // "stdout" changes it.
            this.m_xmlin = XmlIn.StdErr;
            if (config != null)
            {
                readConfig(config);
            }
        }

        /// <summary>
        /// Run program according to the project set
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        public TestResults run(EnvDTE.Project prj)
        {
            if (prj == null || prj.Object == null)
            {
                TestResults rtn = new TestResults("No project");
        		rtn.root.status = false;
                return rtn;
            }

            Tracer.debug("CppUnit1_10_2Exec.run(" + prj.Name + ")");

            // Save current directory
            string oldcwd = Directory.GetCurrentDirectory();

            // Begin
            TestResults results = new TestResults(prj.Name);
            // Status stays false unless the process exits with 0; any exception below also forces
            // it false, but failed-test entries already added before the exception remain in the
            // tree.
            try
            {
                // Setup the process
                string cmd = VsProjectHelper.command(prj);
                string arg = VsProjectHelper.commandArgs(prj);
                string cwd = VsProjectHelper.workingDir(prj);

                VsMacroHelper.Context ctx = new VsMacroHelper.Context(m_appObject.Solution, prj);
                cmd = VsMacroHelper.expand(ctx, cmd);
                cwd = VsMacroHelper.expand(ctx, cwd);
                arg = VsMacroHelper.expand(ctx, arg);
                // Default is project directory
                if (cwd == null || cwd.Length == 0)
                {
                    cwd = Path.GetDirectoryName(prj.FullName);
                }
                // No args, forget it
                if (arg == null)
                {
                    arg = "";
                }

                // Run the process
                VsProcess process = new VsProcess(cmd, arg, cwd, false);
                if (process.run() == 0)
                {
					// The program return 0, then the program runs successfully
                    results.root.status = true;
                }

                // Only one of the two streams is treated as XML; the other becomes the console
                // text shown in the pane, so the mapping swaps with the configured stream.
                string xmlString = "";
                if (m_xmlin == XmlIn.StdErr)
                {
                    results.output = process.output;
                    xmlString      = process.error;
                }
                if (m_xmlin == XmlIn.StdOut)
                {
                    results.output = process.error;
                    xmlString      = process.output;
                }

                if (m_pane != null)
                {
                    m_pane.OutputString(results.output);
                }

                Tracer.debug(xmlString);
                results.xml = xmlString;
                fillResults(xmlString, results);
            }
            catch (Exception e)
            {
                Tracer.error("Can not run cppunit-based test.");
                Tracer.error(e.Message);
                Tracer.error(e.StackTrace);

                results.root.status = false;
            }
            finally
            {
                // Reset the cwd
                Directory.SetCurrentDirectory(oldcwd);
            }

            // End
            return results;
        }

        /// <summary>
        /// Read configuration data
        /// </summary>
        /// <param name="xml"></param>
        private void readConfig(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Clearing the resolver stops the parser from fetching external DTDs or entities named
            // in the configuration text.
            doc.XmlResolver = null;
            try
            {
				// Load and parse
                doc.LoadXml(xml);

				// Load configuration
                XmlElement rootEl = doc.DocumentElement;
                if (rootEl.Name == "configuration")
                {
                    // GetElementsByTagName searches all descendants, so a cppunit_xml element
                    // nested anywhere under configuration counts.
                    XmlNodeList list = rootEl.GetElementsByTagName("cppunit_xml");
					// There can be only element at most
                    if (list.Count == 1)
                    {
                        XmlElement el = list[0] as XmlElement;
                        if (el != null)
                        {
							// Read defined value
                            string s = el.GetAttribute("value");
                            // The comparison is case-sensitive, so "StdOut" or "STDOUT" keeps
                            // StdErr.
                            if (s == "stdout")
                            {
                                this.m_xmlin = XmlIn.StdOut;
                            }
                        }
                    }
                }
            }
            catch (Exception e) // Parse or other errors
            {
                // A malformed configuration is only logged; the constructor still completes with
                // StdErr.
                Tracer.error("Can't parse configuration:" + xml);
                Tracer.error(e.Message);
                Tracer.error(e.StackTrace);
            }
        }

        /// <summary>
        /// Parse XML output from CppUnit-1.10.2
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="results"></param>
        private void fillResults(string xml, TestResults results)
        {
            XmlDocument doc = new XmlDocument();
            // Clearing the resolver keeps the report parser from loading external resources
            // referenced by the test program's output.
            doc.XmlResolver = null;
            try
            {
                // An empty or non-XML stream throws here and is only logged, so the run keeps the
                // status from the exit code but gets no test entries.
                doc.LoadXml(xml);

                // Root element
                XmlElement root = doc.DocumentElement;

                // Bad root
                if (root.Name != TEST_RUN_TAG)
                {
                    // Skip it
                    return;
                }

                // Parse it
                parseTestRun(root, results.root);
            }
            catch (Exception e) // Parse or other errors
            {
                Tracer.error("Can not parse CppUnit-1.10.2 XML output");
                Tracer.error(e.Message);
                Tracer.error(e.StackTrace);
            }
        }

        /// <summary>
        /// Parse the test run
        /// </summary>
        /// <param name="testRunElement"></param>
        /// <param name="rootNode"></param>
        private void parseTestRun(XmlElement testRunElement, TestNode rootNode)
        {
            // Only direct children of TestRun are examined; FailedTests and SuccessfulTests may
            // appear in either order or more than once, and each occurrence is parsed.
            foreach (XmlNode child in testRunElement.ChildNodes)
            {
                // Whitespace, text and comment nodes are skipped, so the cast below never yields
                // null.
                if (child.NodeType != XmlNodeType.Element) continue;
                XmlElement el = child as XmlElement;

                // Is failed run
                if (el.Name == FAILED_TESTS_TAG)
                {
                    // Parse them
                    parseFailedTests(el, rootNode);
                }

                // Is successful run
                if (el.Name == SUCCESSFUL_TESTS_TAG)
                {
                    // Parse them
                    parseSuccessfulTests(el, rootNode);
                }
            }
        }

		/// <summary>
		/// Results of failed tests
		/// </summary>
		/// <param name="failedTestsElement"></param>
		/// <param name="parentNode"></param>
        private void parseFailedTests(XmlElement failedTestsElement, TestNode parentNode)
        {
            foreach (XmlNode child in failedTestsElement.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element) continue;
                XmlElement el = child as XmlElement;

                // A failed test
                if (el.Name == FAILED_TEST_TAG)
                {
                    // Add it to results
                    parseFailedTest(el, parentNode);
                }
            }

        }

		/// <summary>
		/// One failed test
		/// </summary>
		/// <param name="failedTestElement"></param>
		/// <param name="parentNode"></param>
        private void parseFailedTest(XmlElement failedTestElement, TestNode parentNode)
        {
			// Temporary variables
			string  name        = "";
			// Missing child elements leave these defaults, so a failed test with no Location gets
			// an empty file name and line 0.
			string  fileName    = "";
			string  failureType = "";
			string  message     = "";
			UInt32  lineNumber  = 0;

            // If a child tag repeats, the last occurrence wins because each parse overwrites the
            // ref value.
            foreach (XmlNode child in failedTestElement.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element) continue;
                XmlElement el = child as XmlElement;

                // Test name
                if (el.Name == NAME_TAG)
                {
                    parseName(el, ref name);
                }

                // How it failed?
                if (el.Name == FAILURE_TYPE_TAG)
                {
                    parseFailureType(el, ref failureType);
                }

                // Failed location
                if (el.Name == LOCATION_TAG)
                {
                    parseLocation(el, ref fileName, ref lineNumber);
                }

				// Failed message
				if (el.Name == MESSAGE_TAG)
				{
					parseMessage(el, ref message);
				}
            }

			// Add failed test to the results
			{
				// The entry name joins failure type and test name, e.g.
				// "Assertion:MyTest::testAdd"; with neither present it is just ":".
				TestCaseNode t  = new TestCaseNode(failureType + ":" + name);
				t.status        = false;
				t.filename      = fileName;
				t.lineNumber    = lineNumber;
				t.description   = message;
				// Failed and successful tests are added to the same parent node, failed ones first
				// within each FailedTests block as they are met.
				parentNode.add(t);
			}
        }

		/// <summary>
		/// Read name
		/// </summary>
		/// <param name="nameElement"></param>
		/// <param name="name"></param>
		private void parseName(XmlElement nameElement, ref string name)
		{
			// InnerText concatenates all descendant text, so markup inside Name is flattened
			// rather than rejected.
			name = nameElement.InnerText;
		}

		/// <summary>
		/// Read failure type
		/// </summary>
		/// <param name="failureElement"></param>
		/// <param name="type"></param>
		private void parseFailureType(XmlElement failureElement, ref string type)
		{
			type = failureElement.InnerText;
		}

		/// <summary>
		/// Read failure location
		/// </summary>
		/// <param name="locationElement"></param>
		/// <param name="fileName"></param>
		/// <param name="lineNumber"></param>
		private void parseLocation(XmlElement locationElement, ref string fileName, ref UInt32 lineNumber)
		{
            foreach (XmlNode child in locationElement.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element) continue;
                XmlElement el = child as XmlElement;

				// Failed file
				if (el.Name == FILE_TAG)
				{
					parseFile(el, ref fileName);
				}

				// Failed line
				if (el.Name == LINE_TAG)
				{
					parseLine(el, ref lineNumber);
				}
            }
		}

		/// <summary>
		/// Parse file
		/// </summary>
		/// <param name="fileElement"></param>
		/// <param name="fileName"></param>
		private void parseFile(XmlElement fileElement, ref string fileName)
		{
			fileName = fileElement.InnerText;
		}

		/// <summary>
		/// Parse line
		/// </summary>
		/// <param name="lineElement"></param>
		/// <param name="ln"></param>
		private void parseLine(XmlElement lineElement, ref UInt32 ln)
		{
			// A non-numeric, negative or over-range line value throws here; the exception escapes
			// to fillResults, which logs it and stops parsing, so this failed test and every later
			// test in the report are lost.
			ln = UInt32.Parse(lineElement.InnerText);
		}

		/// <summary>
		/// Parse message
		/// </summary>
		/// <param name="messageElement"></param>
		/// <param name="message"></param>
		private void parseMessage(XmlElement messageElement, ref string message)
		{
			message = messageElement.InnerText;
		}

		/// <summary>
		/// Parse successful tests
		/// </summary>
		/// <param name="successElement"></param>
		/// <param name="parentNode"></param>
		private void parseSuccessfulTests(XmlElement successElement, TestNode parentNode)
        {
            foreach (XmlNode child in successElement.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element) continue;
                XmlElement el = child as XmlElement;

                // Successful test element
                if (el.Name == TEST_TAG)
                {
                    parseTest(el, parentNode);
                }
            }
        }

		/// <summary>
		/// Parse successful test
		/// </summary>
		/// <param name="testElement"></param>
		/// <param name="parentNode"></param>
		private void parseTest(XmlElement testElement, TestNode parentNode)
		{
			string  name = "";

			// Read child elements
			foreach (XmlNode child in testElement.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element) continue;
				XmlElement el = child as XmlElement;

				// Successful owner
				if (el.Name == NAME_TAG)
				{
					parseName(el, ref name);
				}
			}
			// Add to roots
			{
				// A Test element without Name produces an entry with an empty name rather than
				// being skipped.
				TestCaseNode t  = new TestCaseNode(name);
				t.status        = true;
				parentNode.add(t);
			}
		}
	}
}
