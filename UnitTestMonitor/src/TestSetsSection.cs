using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Configuration view of the "test_sets" group: each variable is one test set, its value the
	/// ':'-joined names of its tests.
	/// </summary>
	public class TestSetsSection: Section
	{
		public TestSetsSection(Group g): base(g)
		{
		}

		/// <summary>
		/// The wrapped group, read and rewritten whole by Tests
		/// </summary>
		public Group parentGroup
		{
			get { return m_group; }
		}
	}
}
