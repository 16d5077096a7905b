/*
 * Walks a Visual Studio code model and builds a CodeInformation tree from it. getCodeInformation
 * starts parseNamespace at the top-level elements with no namespace name. parseNamespace recurses
 * into namespaces, building dotted names as it goes, records free functions that are neither
 * private nor protected, and hands each class defined in the project to getClassInformation.
 * getClassInformation recurses into nested classes and collects their properties and methods that
 * are neither private nor protected.
 */
using Dalvelix.AnyUnit.CodeGenerator;
using EnvDTE;

namespace UnitTestMonitor
{
	/// <summary>
	/// Apply information on VS.NET code elements, basically pure C#
	/// </summary>
	public class VsCodeInformationProvider : ICodeInformationProvider
	{
		private CodeModel m_codeModel = null;

		public VsCodeInformationProvider(CodeModel cModel)
		{
			m_codeModel = cModel;
		}
		#region ICodeInformationProvider Members

		/// <summary>
		/// Get code information from CodeModel
		/// </summary>
		/// <returns>CodeInformation or null</returns>
		public CodeInformation getCodeInformation()
		{
			// Without a code model there is nothing to walk, so null is returned rather than an
			// empty result.
			if (m_codeModel==null)
				return null;
			CodeInformation cinfo = new CodeInformation();
			parseNamespace(m_codeModel.CodeElements,null,cinfo);
			return cinfo;
		}

		/// <summary>
		/// Get CodeInformation from CodeClass
		/// </summary>
		/// <param name="cElement">Code element of the class</param>
		/// <param name="nsName">Namespace name</param>
		/// <returns>ClassInformation</returns>
		private ClassInformation getClassInformation(CodeElement cElement,string nsName)
		{
			ClassInformation classinfo = new ClassInformation(cElement.Name);
			classinfo.nsName = nsName;
			CodeClass cc = cElement as CodeClass;
			// Callers pass only elements whose Kind is class, so this cast is expected to succeed.
			foreach(CodeElement xc in cc.Members)
			{
				if (xc.Kind == vsCMElement.vsCMElementClass)
				{
					// Nested classes get a null namespace name and are linked to their enclosing
					// class instead.
					ClassInformation ci = getClassInformation(xc,null);
					ci.encloseClass = classinfo;
					classinfo.addClass(ci);
				}
				if (xc.Kind == vsCMElement.vsCMElementProperty)
				{
					CodeProperty p = xc as CodeProperty;
					if (p!=null && p.Access != vsCMAccess.vsCMAccessPrivate && 
						p.Access != vsCMAccess.vsCMAccessProtected)
					{
						PropertyInformation pi = new PropertyInformation(xc.Name,classinfo);
						classinfo.addProperty(pi);
					}
				}
				if (xc.Kind == vsCMElement.vsCMElementFunction)
				{
					CodeFunction f = xc as CodeFunction;
					// Destructors are skipped along with private and protected functions, while
					// any other access level is kept, constructors included.
					if (f!=null && f.Access != vsCMAccess.vsCMAccessPrivate && 
						f.Access != vsCMAccess.vsCMAccessProtected &&
						f.FunctionKind != vsCMFunction.vsCMFunctionDestructor)
					{
						MethodInformation mi = new MethodInformation(xc.Name,classinfo);
						classinfo.addMethod(mi);
					}
				}
			}
			return classinfo;
		}

		/// <summary>
		/// Parse given CodeElements
		/// </summary>
		/// <param name="elements">Code elements to parse</param>
		/// <param name="nsName">Enclosing namespace name</param>
		/// <param name="codeInfo">Code information to fill</param>
		private void parseNamespace(CodeElements elements, string nsName,CodeInformation codeInfo)
		{
			foreach(CodeElement element in elements)
			{
				if (element.Kind == vsCMElement.vsCMElementFunction)
				{
					CodeFunction f = element as CodeFunction;
					if (f!=null && f.Access != vsCMAccess.vsCMAccessPrivate && 
						f.Access != vsCMAccess.vsCMAccessProtected)
					{
						MethodInformation mi = new MethodInformation(element.Name,null);
						codeInfo.addRef(mi);
					}
				}
				// Only classes that the code model places in the project are recorded.
				if (element.Kind == vsCMElement.vsCMElementClass && element.InfoLocation == vsCMInfoLocation.vsCMInfoLocationProject)
				{
					ClassInformation classinfo = getClassInformation(element,nsName);
					codeInfo.addRef(classinfo);
				}
				if (element.Kind == vsCMElement.vsCMElementNamespace)
				{
					string fullName=null;
					// Example: namespace B inside A gives A.B, while a top-level namespace A gives
					// just A.
					if (nsName == null) 
						fullName = element.Name;
					else
						fullName = nsName+"."+element.Name;
					CodeNamespace ns = (element as CodeNamespace);
					parseNamespace(ns.Members,fullName,codeInfo);
				}
			}

		}
		#endregion
	}
}
