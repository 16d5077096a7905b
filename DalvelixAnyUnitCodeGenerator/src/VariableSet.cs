/*
 * A set of string variables keyed by name in a SortedList; enumerating it yields the names in key
 * order, not the values.
 */
using System.Collections;


namespace Dalvelix.AnyUnit.CodeGenerator
{
	public class VariableSet : IEnumerable
	{
		public VariableSet()
		{
			m_vars = new SortedList();
		}

		public VariableSet( VariableSet rhs )
		{
			m_vars = new SortedList( rhs.m_vars );
		}

		public string this[string varName]
		{
			// Reading an unknown name returns null; assigning adds or replaces.
			get { return (string)m_vars[varName]; }
			set { m_vars[varName] = value; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_vars.Keys.GetEnumerator();
		}

		public bool hasVar( string varName )
		{
			return m_vars.ContainsKey( varName );
		}

		private SortedList m_vars = null;
	}
}
