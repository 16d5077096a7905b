/*
 * Holds one test case: its name, the code reference it tests and a stub string, each null until
 * set. ToString returns the name, so list displays show it.
 */
namespace Dalvelix.AnyUnit.CodeGenerator
{
	public class TestCaseInformation
	{
		public TestCaseInformation( string caseName )
		{
			m_name = caseName;
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public ICodeReference codeRef
		{
			get { return m_code_ref; }
			set { m_code_ref = value; }
		}

		public string testStub
		{
			get { return m_stub; }
			set { m_stub = value; }
		}

		public override string ToString()
		{
			return m_name;
		}

		private string m_name = null;
		private ICodeReference m_code_ref = null;
		private string m_stub = null;
	}
}
