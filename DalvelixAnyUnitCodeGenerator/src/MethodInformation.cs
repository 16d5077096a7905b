namespace Dalvelix.AnyUnit.CodeGenerator {
	/// <summary>Storage for information about methods. It is used to store method information
	/// which is then passed to the TestProducer component to perform test generation</summary>
	public class MethodInformation : ICodeReference {
		private string m_nsName;
		private string m_name;
		private ClassInformation m_class;

		/// <summary>Generates the method information structure</summary>
		/// <param name="methodName">Name of the method</param>
		/// <param name="classInfo">The class containing method</param>
		public MethodInformation(string methodName, ClassInformation classInfo) {
			m_name = methodName;
			m_class = classInfo;
		}

		public string name {
			get { return m_name;}
		}
		/// <summary>
		/// Nothing in this class sets the namespace; it stays null until a caller assigns it.
		/// </summary>
		public string nsName {
			get { return m_nsName;}
			set { m_nsName = value;}
		}
		public ClassInformation classInfo {
			get { return m_class;}
		}
		public Dalvelix.AnyUnit.CodeGenerator.RefType refType() {
			return RefType.refMethod;
		}
		public override string ToString() {
			// Methods print as "Class.Name()", or "Name()" with no class; for example "N.C.M()".
			if (m_class != null) {
				return m_class.ToString() + "." + m_name + "()";
			}
			return m_name + "()";
		}
	}
}
