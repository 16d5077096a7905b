/*
 * Turns the references of a CodeInformation into an array of SuiteInformation, with flags choosing
 * the layout. By default each class gets its own suite holding a case per method and property;
 * with suiteForClass off, every class and its members become cases in one shared suite. Top-level
 * references of type refMethod collect in a separate globals suite that is appended last, and only
 * when it has cases. Case names come from the INameProvider, and a name already in a suite is
 * skipped, so the first reference with that name wins.
 */
using System.Collections;

namespace Dalvelix.AnyUnit.CodeGenerator
{
	public class TestSuiteBuilder
	{
		public TestSuiteBuilder( INameProvider nProvider )
		{
			m_nameProvider = nProvider;
		}

		public bool suiteForClass
		{
			get { return m_suiteForClass; }
			set { m_suiteForClass = value; }
		}

		public bool caseForMethod
		{
			get { return m_caseForMethod; }
			set { m_caseForMethod = value; }
		}

		public bool	caseForGlobalFunction
		{
			get { return m_caseForGlobalFunction; }
			set { m_caseForGlobalFunction = value; }
		}

		public bool caseForProperty
		{
			get { return m_caseForProperty; }
			set { m_caseForProperty = value; }
		}

		public bool caseForOperator
		{
			get { return m_caseForOperator; }
			set { m_caseForOperator = value; }
		}

		/// <summary>
		/// Fetches the code information once and delegates to the other overload.
		/// </summary>
		public SuiteInformation[]	build( ICodeInformationProvider provider )
		{
			CodeInformation cInfo = provider.getCodeInformation();
			return this.build( cInfo );
		}

		public SuiteInformation[] build( CodeInformation cInfo )
		{
			ArrayList suites = new ArrayList();

			// The shared suite must sit at index 0 before any class is added, since addClass reads
			// suites[0] when suiteForClass is off.
			if ( !suiteForClass )
				suites.Add( new SuiteInformation( m_nameProvider.getSuiteName( null ) ) );

			// Global methods go to this suite when caseForGlobalFunction is set; it is added only
			// if it ends up non-empty.
			SuiteInformation globalSuite = new SuiteInformation( m_nameProvider.getSuiteName( new ClassInformation( "Globals" ) ) );
			ICodeReference[] cRefs = cInfo.references;

			foreach ( ICodeReference cRef in cRefs )
			{
				if ( cRef.refType() == RefType.refClass ) 
					addClass( cRef as ClassInformation, suites );

				if ( caseForGlobalFunction && cRef.refType() == RefType.refMethod )
				{
					string caseName = m_nameProvider.getTestCaseName( cRef );
					TestCaseInformation caseInfo = new TestCaseInformation( caseName );
					caseInfo.codeRef = cRef;

					if ( !globalSuite.hasTestCase( caseName ) )
						globalSuite.addTestCase( caseInfo );
				}
			}

			// E.g. references to class A with methods f and g, then method h, with all flags on
			// and distinct names, give A's suite holding f and g, followed by the globals suite
			// holding h.
			if ( globalSuite.numberOfTestCases != 0 )
				suites.Add( globalSuite );

			// Returns an empty array when suiteForClass is on and neither classes nor global cases
			// were found.
			return suites.ToArray( typeof( SuiteInformation ) ) as SuiteInformation[];
		}

		private void addClass( ClassInformation classInfo, ArrayList suites )
		{
		    SuiteInformation suiteInfo = null;

			if ( suiteForClass )
			{
				suiteInfo = new SuiteInformation( m_nameProvider.getSuiteName( classInfo ) );
				suites.Add( suiteInfo );
			}
			else
			{ 
				suiteInfo = suites[0] as SuiteInformation;
				string caseName = m_nameProvider.getTestCaseName( classInfo );

				TestCaseInformation caseInfo = new TestCaseInformation( caseName );
				caseInfo.codeRef = classInfo;

				if ( !suiteInfo.hasTestCase( caseInfo.name ) )
					suiteInfo.addTestCase( caseInfo );
			}

			// Methods and properties go into whichever suite the branch above chose, after the
			// class's own case in the shared layout.
			if ( caseForMethod )
			{
				MethodInformation[] methods = classInfo.methods;


				foreach	( MethodInformation mInfo in methods )
				{
					string caseName = m_nameProvider.getTestCaseName( mInfo );
					if ( !suiteInfo.hasTestCase( caseName ) )
					{
						TestCaseInformation caseInfo = new TestCaseInformation( caseName );
						caseInfo.codeRef = mInfo;
						suiteInfo.addTestCase( caseInfo );
					}
				}
			}

			if ( caseForProperty )
			{
				PropertyInformation[] properties = classInfo.properties;

				foreach ( PropertyInformation pInfo in properties )
				{
					// A property name clashing with an existing case, such as an overloaded
					// indexer, is skipped like a repeated method.
					TestCaseInformation caseInfo = new TestCaseInformation( m_nameProvider.getTestCaseName( pInfo ) );
					caseInfo.codeRef = pInfo;
					if ( !suiteInfo.hasTestCase( caseInfo.name ) )
						suiteInfo.addTestCase( caseInfo );
				}
			}
		}


	    private INameProvider	m_nameProvider = null;

		private bool	m_suiteForClass = true;
		private bool	m_caseForMethod = true;
		private bool	m_caseForGlobalFunction = true;
		private bool	m_caseForProperty = true;
		private bool	m_caseForOperator = true;
	}
}
