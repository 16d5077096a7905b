/*
 * Holds the test sets of a solution and the tests in each, each with an active flag, in memory.
 * TestSetCollection fills them from two sources: the solution configuration group gives set and
 * test names, and a ".test" file next to the solution gives the order, active flags and
 * descriptions. save() writes the file, and save(Globals) writes the names back to the
 * configuration. All lookups are linear scans by name, and the first match wins. Some lookups
 * throw when the name is missing, while others return false or do nothing.
 */
using System;
using System.Collections;

namespace UnitTestMonitor
{
    /// <summary>
    /// A named test with an active flag. The flag is inactive unless set, and the name cannot
    /// change after construction.
    /// </summary>
    public class Test 
    {
        private System.String m_name;
        private bool m_isActive = false;

        public Test(System.String name)
        {
            Dalvelix.Tracer.debug("Test(): creating test " + name);
            m_name = name;
        }

        public Test(System.String name, bool state)
        {
            Dalvelix.Tracer.debug("Test(): creating test " + name + ", state: " + state);
            m_name = name;
            m_isActive = state;
        }

        public System.String name
        {
            get
            {
                return m_name;
            }
        }

        public bool isActive
        {
            get
            {
                return m_isActive;
            }
            set
            {
                m_isActive = value;
            }
        }
    }


	/// <summary>
	/// An ordered list of Test objects with its own active flag and description. Enumerating it
	/// yields its tests in list order. The name can be set so that sets can be renamed.
	/// </summary>
	public class TestSet: IEnumerable
	{
        private System.String m_name;
        private ArrayList m_tests = new ArrayList();
        private System.String m_description = null;
        private bool m_isActive = false;

		public TestSet(System.String name)
		{
			Dalvelix.Tracer.debug("TestSet(): creating testset " + name);
			m_name = name;
		}

		public TestSet(System.String name, string descr)
		{
			Dalvelix.Tracer.debug("TestSet(): creating testset " + name + ", descr: " + descr);
			m_name = name;
			m_description = descr;
		}

		public bool isEmpty
		{
			get
			{
				return (m_tests.Count == 0);
			}
		}

		public bool isActive
		{
			get
			{
				return m_isActive;
			}
			set
			{
				m_isActive = value;
			}
		}


        public System.String name
        {
            get
            {
                return m_name;
            }

            set
            {
                m_name = value;
            }
        }

		public System.String description
		{
			get
			{
				return m_description;
			}

			set
			{
				m_description = value;
			}
		}

		public bool hasTest(string testName)
		{
			foreach(Test t in m_tests)
			{
				Dalvelix.Tracer.debug("TestSet.hasTest(): test " + t.name + " is in " + this.name);
				if(t.name == testName) return true;
			}
			Dalvelix.Tracer.debug("TestSet.hasTest(): test " + testName + " is not in " + this.name);
			return false;
		}

		/// <summary>
		/// No duplicate check is done here; TestSetCollection.addTest checks for duplicates before
		/// calling this.
		/// </summary>
		public void add(Test test)
		{
			Dalvelix.Tracer.debug("TestSet.add(): test " + test.name + " to testset " + this.name);
			m_tests.Add(test);
		}

		public void remove(Test test)
		{
			Dalvelix.Tracer.debug("TestSet.remove(): test " + test.name + " from testset " + this.name);
			// Test defines no Equals, so ArrayList.Remove removes this exact instance and not
			// another test with the same name.
			m_tests.Remove(test);
		}

		public void remove(string testName)
		{
			foreach(Test test in m_tests)
			{
				if(test.name == testName)
				{
					Dalvelix.Tracer.debug("TestSet.remove() by test name: test " + test.name + " from testset " + this.name);
					// Removing inside the foreach works only because break follows at once. Going
					// on with the enumeration after the change would throw
					// InvalidOperationException.
					m_tests.Remove(test);
					break;
				}
			}
		}

		/// <summary>
		/// Returns the live list, so changes made by callers change the set itself.
		/// </summary>
		public ArrayList tests
		{
			get
			{
				return m_tests;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_tests.GetEnumerator();
		}

		public Test findTest(string testName)
		{
			foreach(Test t in m_tests)
			{
				if(t.name.Equals(testName))
				{
					Dalvelix.Tracer.debug("TestSet.find(): test " + t.name + " found in " + this.name);
					return t;
				}
			}

			Dalvelix.Tracer.debug("TestSet.find(): test " + testName + " not found in " + this.name);
			return null;
		}
	}


	public class TestSetCollection: IEnumerable
	{
		/// <summary>
		/// Configuration that supplies the name group, its storage and the studio environment used
		/// to find the solution file.
		/// </summary>
		private UTMConfiguration m_conf;
        /// <summary>
        /// Path of the ".test" file next to the solution. Only the configuration constructor sets
        /// it.
        /// </summary>
        private System.String m_fileName;
        private ArrayList m_testSets = new ArrayList();

        public TestSetCollection()
        {
        }

		/// <summary>
		/// Reads lines of the form "name,flag description:test,flag;test,flag". For example,
		/// "Core,y Fast tests:a,y;b,n" makes set Core active with description "Fast tests", test a
		/// active and test b inactive. A missing file or a malformed line throws, and the empty
		/// catch stops parsing but keeps whatever was applied so far.
		/// </summary>
		public TestSetCollection(UTMConfiguration conf)
		{
			m_conf = conf;
			load();
			
			System.Char[] properyDelimiter = new System.Char[] {':'};
			System.Char[] recordDelimiter = new System.Char[] {';'};
			System.Char[] fieldDelimiter = new System.Char[] {','};

			Dalvelix.StudioEnvironment env = m_conf.studioEnvironment;
			m_fileName = env.currentSolution.FullName;
			m_fileName = System.IO.Path.ChangeExtension(m_fileName, ".test");
            System.IO.StreamReader reader = null;
            try
            {
                reader = new System.IO.StreamReader(m_fileName);    
			    String buffer;
				string[] props;
				string[] fields;
				string[] records = null;
				int currIndex = 0;
			    while((buffer = reader.ReadLine()) != null)
			    {
					// The tests follow the last ':' and the description the first ',', so a
					// description may hold either.
					int colon = buffer.LastIndexOf(properyDelimiter[0]);
					// A line with no ':' gives -1 here, so Substring throws and parsing ends.
					props = new string[] { buffer.Substring(0, colon), buffer.Substring(colon + 1) };
					fields = props[0].Split(fieldDelimiter, 2); // test set name & description

					Dalvelix.Tracer.debug("TestSetCollection: parsing test set " + fields[0]);
					// Sets named in the file but not in the configuration are skipped. currIndex
					// then does not advance, so the next matched set takes this position.
					int tSetIndex = findIndex(fields[0]);
					if(tSetIndex != -1)
					{
						if(tSetIndex != currIndex)
						{
							// Moves each matched set to the position it has among the file's
							// matched lines, so the list follows the file order. Sets that are not
							// in the file end up after them.
							swap(tSetIndex, currIndex);
						}

						TestSet tSet = findTestSet(fields[0]);
						if(tSet != null)
						{
					        // The first character of the second field is the flag, and the
					        // description starts after the flag and its space. "y Fast tests"
					        // gives true and "Fast tests", and "n " gives false and "".
					        tSet.isActive = (fields[1][0] == 'y');
							tSet.description = fields[1].Substring(2);

							// set tests config
							records = props[1].Split(recordDelimiter);
							if(records.Length > 0)
							{
								foreach(string record in records)
								{
									Dalvelix.Tracer.debug("TestSetCollection: parsing record " + record);
									fields = record.Split(fieldDelimiter);
									// A set saved with no tests leaves an empty record after ':',
									// and this check skips it. Tests not found in the set are
									// ignored as well.
									if(fields[0].Length > 0)
									{
										Test test = tSet.findTest(fields[0]);
										if(test != null) test.isActive = (fields[1] == "y");
									}
								}
							}
							currIndex++;
						}
					}
			
			    }
            }
            catch(Exception)
            {
            }
            finally
            {
                if (reader != null) reader.Close();
            }
		}

		public void swap(int i, int j)
		{
			object o = m_testSets[i];
			m_testSets[i] = m_testSets[j];
			m_testSets[j] = o;
		}

		private int findIndex(string setName)
		{
			for(int i=0; i<m_testSets.Count; i++)
			{
				TestSet ts = m_testSets[i] as TestSet;
				if(ts.name == setName)
				{
					Dalvelix.Tracer.debug("TestSetCollection.findIndex(): test set " + setName + " found");
					return i;
				}
			}

			Dalvelix.Tracer.debug("TestSetCollection.findIndex(): test set " + setName + " not found");

			// -1 means that no set has this name.
			return -1;
		}

		private TestSet findTestSet(string setName)
		{
			foreach(TestSet ts in m_testSets)
			{
				if(ts.name.Equals(setName))
				{
					Dalvelix.Tracer.debug("TestSetCollection.findTestSet(): test set " + setName + " found");
					return ts;
				}
			}

			Dalvelix.Tracer.debug("TestSetCollection.findTestSet(): test set " + setName + " not found");
			return null;
		}

		/// <summary>
		/// Builds every set from the configuration group: each variable is a set name, and its
		/// value holds test names separated by ':'. Empty pieces are dropped, so "a::b:" gives
		/// tests a and b. Everything starts inactive until the ".test" file sets the flags. If the
		/// configuration is disabled, the list stays empty.
		/// </summary>
		private void load()
		{
			if(!(m_conf.solutionConfiguration.isEnabled)){
				return;
			}

			Dalvelix.Group group = m_conf.solutionConfiguration.testSets.parentGroup;
			string[] variables = group.vars;

			foreach(string name in variables)
			{
				TestSet tSet = new TestSet(name);
				tSet.isActive = false;
				string list = group[name];
				string[] tests = list.Split(new System.Char[] {':'});
				foreach(string tName in tests)
				{
					if(tName.Length > 0)
					{
						Test test = new Test(tName);
						test.isActive = false;
						tSet.add(test);
					}
				}
				addTestSet(tSet);
			}
		}

		public UTMConfiguration configuration
		{
			get
			{
				return m_conf;
			}
		}

        /// <summary>
        /// Writes one line per set in the format the constructor reads. Set Core, active, with
        /// description "Fast" and tests a (active) and b (inactive) gives "Core,y Fast:a,y;b,n". A
        /// null description adds nothing. Both catches swallow every error, so a failed write
        /// leaves no trace.
        /// </summary>
        public void save()
        {
            try
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(m_fileName))
                {
					String buffer;
					bool needSeparator;
                    foreach(TestSet tSet in m_testSets)
                    {
                        buffer = tSet.name;
                        buffer += (tSet.isActive)? ",y": ",n";
						buffer += " ";
                        buffer += tSet.description;
						buffer += ":";
                        needSeparator = false;
                        foreach(Test test in tSet)
                        {
                            if(needSeparator) buffer += ";";
							buffer += test.name + ",";
                            buffer += ( (test.isActive)? "y":"n" );
                            needSeparator = true;
                        }
                        writer.WriteLine(buffer);
                    }
                }
            }
            catch(System.IO.FileNotFoundException)
            {
            }
            catch(Exception)
            {
            }
        }

		/// <summary>
		/// Stores only the names: the group is cleared, then each set's test names are joined with
		/// ':', which is the form load() splits. Active flags and descriptions are kept only in the
		/// ".test" file.
		/// </summary>
		public void save(EnvDTE.Globals varStorage)
		{
			if(!(m_conf.solutionConfiguration.isEnabled))
			{
				return;
			}
			Dalvelix.Group group = m_conf.solutionConfiguration.testSets.parentGroup;
			Dalvelix.IConfigurationStorage storage = m_conf.solutionConfiguration.storage;
			storage.clear(group);
			string name;
			string value;
			foreach(TestSet tSet in m_testSets)
			{
				name = tSet.name;
				ArrayList tests = new ArrayList();
				foreach(Test t in tSet)
				{
					tests.Add(t.name);
				}
				value = string.Join(":",(tests.ToArray(typeof(string)) as string[]));
				group[name] = value;
			}
			m_conf.solutionConfiguration.save();
		}

        public ArrayList testSets
        {
            get
            {
                return m_testSets;
            }
        }

        /// <summary>
        /// No check is made for a set that already has the same name.
        /// </summary>
        public void addTestSet(TestSet testSet)
        {
            m_testSets.Add(testSet);
        }

        public void removeTestSet(TestSet testSet)
        {
            m_testSets.Remove(testSet);
        }

        /// <summary>
        /// A duplicate test name triggers a warning and nothing is added. An unknown set name is
        /// ignored without a warning.
        /// </summary>
        public void addTest(System.String tSetName, System.String testName)
        {
            foreach(TestSet ts in m_testSets)
            {
                if(ts.name == tSetName)
                {
					if(ts.hasTest(testName))
					{
						Dalvelix.VsUIHelper.warning("Duplicate test name. Test set " + ts.name +
							" already contains test " + testName + ".");
						return;
					}
					ts.add(new Test(testName));
                    break;
                }
            }
        }

        public void removeTestSet(System.String testSetName)
        {
            foreach(TestSet ts in m_testSets)
            {
                if(ts.name == testSetName)
                {
                    m_testSets.Remove(ts);
                    break;
                }
            }
        }

        public void removeTest(System.String testSetName, System.String testName)
        {
            foreach(TestSet ts in m_testSets)
            {
                if(ts.name == testSetName)
                {
                    ts.remove(testName);
                    break;
                }
            }
        }

		public IEnumerator GetEnumerator()
		{
			return m_testSets.GetEnumerator();
		}

        /// <summary>
        /// The new name is not checked against existing sets, so two sets can end up with the same
        /// name.
        /// </summary>
        public void renameTestSet(System.String oldName, System.String newName)
        {
            foreach(TestSet ts in m_testSets)
            {
                if(ts.name == oldName)
                {
                    ts.name = newName;
                    break;
                }
            }
        }

		public void setTestSetState(System.String tsetName, bool state)
		{
			foreach(TestSet ts in m_testSets)
			{
				if(ts.name == tsetName)
				{
					ts.isActive = state;
					return;
				}
			}
			// Unlike the remove and rename methods, which ignore unknown names, the state
			// accessors throw when the name is not found.
			throw new Exception("TestCollection.setTestSetState: can't find test set '" + tsetName + "'");
		}

		/// <summary>
		/// Counts only active tests inside active sets. Set A is active with 2 of its 3 tests
		/// active, and set B is inactive with 5 tests active, so the total is 2.
		/// </summary>
		public int totalActiveTests
		{
			get
			{
				int total = 0;
				foreach(TestSet ts in m_testSets)
				{
					if(ts.isActive)
					{
						foreach(Test test in ts)
						{
							if(test.isActive)
							{
								total++;
							}
						}
					}				
				}
				return total;
			}
		}

		public bool hasTestSet(System.String tsetName)
		{
			foreach(TestSet ts in m_testSets)
			{
				if(ts.name == tsetName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The search stops at the first set with this name, even if a later set has the same name
		/// and contains the test.
		/// </summary>
		public bool hasTest(System.String tsetName, System.String testName)
		{
			foreach(TestSet ts in m_testSets)
			{
				if(ts.name == tsetName)
				{
					if(ts.hasTest(testName))
					{
						return true;
					}
					return false;
				}
			}
			return false;
		}

		public bool isActiveTestSet(System.String tsetName)
		{
			foreach(TestSet ts in m_testSets)
			{
				if(ts.name == tsetName)
				{
					return ts.isActive;
				}
			}
			throw new Exception("TestCollection.isActiveTestSet: can't find test set '" + tsetName + "'");
		}

        public bool isEmptyTestSet(System.String tsetName)
        {
            foreach(TestSet ts in m_testSets)
            {
                if(ts.name == tsetName)
                {
                    return ts.isEmpty;
                }
            }
            throw new Exception("TestCollection.isEmptyTestSet: can't find test set '" + tsetName + "'");
        }

		public void setTestState(System.String tsetName, System.String testName, bool state)
		{
			foreach(TestSet ts in m_testSets)
			{
				if(ts.name == tsetName)
				{
					foreach(Test test in ts)
					{
						if(test.name == testName)
						{
							test.isActive = state;
							return;
						}
					}
				}
			}
			// The exception is thrown when the set is missing, and also when the set exists but
			// has no test with this name.
			throw new Exception("TestCollection.setTestState: can't find test '" + testName + "' in test set '" +
				tsetName + "'");
		}

		public bool isActiveTest(System.String tsetName, System.String testName)
		{
			foreach(TestSet ts in m_testSets)
			{
				if(ts.name == tsetName)
				{
					foreach(Test test in ts)
					{
						if(test.name == testName)
						{
							return test.isActive;
						}
					}
				}
			}
			throw new Exception("TestCollection.isActiveTest: can't find test '" + testName + "' in test set '" +
				tsetName + "'");
		}
	}
}
