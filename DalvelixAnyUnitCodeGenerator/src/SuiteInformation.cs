/*
 * Holds a named, ordered list of test cases with a name-to-position index for lookups. The list
 * and the index must stay in step: removal rebuilds the index, and renaming rewrites its key and
 * the case's own name together.
 */
using System.Collections;

namespace Dalvelix.AnyUnit.CodeGenerator
{
	public class SuiteInformation
	{
		public SuiteInformation( string suiteName )
		{
			m_name = suiteName;
		}

		/// <summary>
		/// Hashtable.Add throws on a name already present, so callers check hasTestCase first;
		/// returns this so calls can be chained.
		/// </summary>
		public SuiteInformation addTestCase( TestCaseInformation testCase )
		{
			int index = m_test_array.Add( testCase );
			m_test_names.Add( testCase.name, index );

			return this;
		}

		public IEnumerable	allTestCases
		{
			get { return m_test_array; }
		}

		public int		numberOfTestCases
		{
			get { return m_test_array.Count; }
		}

		public string		name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public bool hasTestCase( string tName )
		{
			return m_test_names.Contains( tName );
		}

		public void removeTestCase( string tName )
		{
			if ( hasTestCase( tName ) )
			{
				int index = (int)m_test_names[tName];

				// E.g. with A, B, C at 0, 1, 2, removing B leaves A at 0 and C at 1.
				m_test_array.RemoveAt( index );

				// Rebuild the whole dictionary because the indexes after the
				// removed entry have shifted.
				m_test_names.Clear();

				for ( int i = 0; i < m_test_array.Count; ++i )
				{
					TestCaseInformation testCaseInfo = m_test_array[i] as TestCaseInformation;
					m_test_names.Add( testCaseInfo.name, i );
				}
			}

		}

		public void renameCase( string oldName, string newName )
		{
			if( oldName == newName )
				return;

			if ( hasTestCase( oldName ) && !hasTestCase( newName ) )
			{
				// The index is reused unchanged; renaming to a name already present is ignored.
				int index = (int)m_test_names[oldName];
				TestCaseInformation testCaseInfo = m_test_array[index] as TestCaseInformation;

				m_test_names.Remove( oldName );
				testCaseInfo.name = newName;
				m_test_names.Add( newName, index );
			}
		}

		/// <summary>
		/// Maps each case name to its position in m_test_array.
		/// </summary>
		private Hashtable	m_test_names = new Hashtable();
		private ArrayList 	m_test_array = new ArrayList();
		private string   	m_name = null;
	}
}
