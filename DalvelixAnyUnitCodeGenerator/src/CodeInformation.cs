using System.Collections;

namespace Dalvelix.AnyUnit.CodeGenerator {
	/// <summary>Structure which keeps information about some code structure. It is passed to the
	/// TestProducer component where the test generation is performed</summary>
	public class CodeInformation {
		private ArrayList m_refs = new ArrayList();
		
		public CodeInformation() {}

		public ICodeReference[] references {
			// Returns a fresh array copy in the order the references were added; it is empty, not
			// null, when nothing was added.
			get { return m_refs.ToArray(typeof(ICodeReference)) as ICodeReference[];}
		}
		public void addRef(ICodeReference r) {
			m_refs.Add(r);
		}

	}
}
