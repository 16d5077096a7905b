namespace Dalvelix.AnyUnit.CodeGenerator {
	/// <summary>Default naming strategy for testCases and testSuites</summary>
	public class DefaultNameProvider: INameProvider {
		private string m_casePrefix = null;
		private string m_suitePrefix = null;

		/// <param name="testCasePrefix">The prefix used for the testcase names</param>
		/// <param name="testSuitePrefix">The prefix used for the testsuite names</param>
		public DefaultNameProvider(string testCasePrefix, string testSuitePrefix) {
			m_casePrefix = testCasePrefix;
			m_suitePrefix = testSuitePrefix;
		}

		/// <summary>Determine the name of the testcase based on the prefix and 
		/// the code structure type and element being tested</summary>
		/// <param name="cRef">Code structure being tested</param>
		public string getTestCaseName(ICodeReference cRef) {
			// A class named "Foo" with prefix "test" gives "testFooClass", and a property "Bar"
			// gives "testBarProperty", so both differ from a method named "Foo" or "Bar".
			if (cRef.refType() == RefType.refClass) {
				return m_casePrefix + cRef.name + "Class";
			} else if (cRef.refType() == RefType.refMethod) {
				return m_casePrefix + cRef.name;
			} else if (cRef.refType() == RefType.refProperty) {
				return m_casePrefix + cRef.name + "Property";
			}
			// Any other reference kind gets the same plain prefix+name as a method.
			return m_casePrefix + cRef.name;
		}

		/// <summary>Determine the name of the testsuite based on the prefix and 
		/// the code structure type and element being tested. This implementation treats
		/// each class as belonging to separate TestSuite so no matter what code structure
		/// is given as an argument the Suite name is always based only on the class name</summary>
		/// <param name="cRef">Only codeReferences of type 'class' are supported here. The information
		/// in cRef will be ignored and only name of the containing class will be considered</param>
		public string getSuiteName(ICodeReference cRef) {
			// A null reference yields the bare prefix, which may itself be null.
			if (cRef == null) {
				return m_suitePrefix;
			}
			// A null prefix concatenates as empty, so the result is then just the name.
			return m_suitePrefix + cRef.name;
		}
	}
}
