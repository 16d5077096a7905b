/*
 * Records one class for test generation: its name, an optional namespace or enclosing class, an
 * access level, and growing lists of its methods, properties and nested classes. Callers fill the
 * lists through the add methods, and the array properties read them back. ToString builds the
 * qualified name by walking enclosing classes until one with a namespace is found.
 */
using System.Collections;

namespace Dalvelix.AnyUnit.CodeGenerator {
	/// <summary>Structure which keeps information about class. It is passed to the
	/// TestProducer component where the test generation is performed</summary>
	public class ClassInformation : ICodeReference {
		private string m_name;
		private string m_namespace;
		private ClassInformation m_encloseClass;
		private classAccess m_access = classAccess.caDefault;
	
		/// <summary>
		/// Entries are appended in call order, with no duplicate or null check.
		/// </summary>
		private ArrayList m_methods = new ArrayList();
		private ArrayList m_properties = new ArrayList();
		private ArrayList m_classes = new ArrayList();

		public ClassInformation(string className) {
			m_name = className;
		}
		public ClassInformation(string className, string namespaceName) : this(className) {
			m_namespace = namespaceName;
		}
		public ClassInformation(string className, ClassInformation encloseClass) : this(className) {
			m_encloseClass = encloseClass;
		}

		public string name {
			get { return m_name;}
		}
		public string nsName {
			get { return m_namespace;}
			set { m_namespace = value;}
		}
		public ClassInformation encloseClass {
			get { return m_encloseClass;}
			set { m_encloseClass = value;}
		}
		public classAccess accessSpecifier {
			get { return m_access; }
			set { m_access = value; }
		}
		/// <summary>
		/// Each read copies the list into a new typed array, so editing the returned array leaves
		/// the stored list unchanged.
		/// </summary>
		public MethodInformation[] methods {
			get { return m_methods.ToArray(typeof(MethodInformation)) as MethodInformation[];}
		}
		public PropertyInformation[] properties {
			get { return m_properties.ToArray(typeof(PropertyInformation)) as PropertyInformation[];}
		}
		public ClassInformation[] classes {
			get { return m_classes.ToArray(typeof(ClassInformation)) as ClassInformation[];}
		}
		
		public void addMethod(MethodInformation mInfo ) {
			m_methods.Add(mInfo);
		}
		public void addProperty(PropertyInformation pInfo) {
			m_properties.Add(pInfo);
		}
		public void addClass(ClassInformation cInfo) {
			m_classes.Add(cInfo);
		}

		public Dalvelix.AnyUnit.CodeGenerator.RefType refType() {
			return RefType.refClass;
		}
		/// <summary>
		/// A namespace wins over an enclosing class. For example, Inner inside Outer, where Outer
		/// has namespace N and Inner has none, gives "N.Outer.Inner". If Inner has its own
		/// namespace M, the result is "M.Inner".
		/// </summary>
		public override string ToString() {
			if (m_namespace != null) {
				return m_namespace + "." + m_name;
			}
			if (m_encloseClass != null) {
				return m_encloseClass.ToString() + "." + m_name;
			}
			return m_name;
		}


	}
}
