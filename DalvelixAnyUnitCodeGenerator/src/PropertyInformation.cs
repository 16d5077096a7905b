/*
 * Records one property of a tested class for test generation. nsName always returns null and has
 * no setter, so only the owning class supplies qualification.
 */
namespace Dalvelix.AnyUnit.CodeGenerator {
	/// <summary>Holds the information about the tested properties</summary>
	public class PropertyInformation : ICodeReference {
		private string m_name;
		private ClassInformation m_class;
		public PropertyInformation(string pName, ClassInformation classInfo) {
			m_name = pName;
			m_class = classInfo;
		}
	
		public string nsName {
			get { return null;}
		}
		public string name {
			get { return m_name;}
		}
		public ClassInformation classInfo {
			get { return m_class;}
		}

		public Dalvelix.AnyUnit.CodeGenerator.RefType refType() {
			return RefType.refProperty;
		}
		/// <summary>
		/// Prefixes the owning class's qualified name, e.g. "N.Outer.Count".
		/// </summary>
		public override string ToString() {
			return m_class.ToString() + "." + m_name;
		}

	}
}
