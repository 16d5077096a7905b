/*
 * Reads class names and global function names from a project's Visual Studio code model.
 * getClassNames walks the element tree recursively through collectClassNames, entering namespaces
 * and the children of each accepted class, while getGlobalFunctions looks only at top-level
 * elements. Both return null when the code model throws, so null means failure and an empty list
 * means nothing matched.
 */
using EnvDTE;
using System;
using System.Collections;

namespace Dalvelix
{
    // Вспомогательные функции для доступа к CodeModel 
	public class VsCodeModelHelper
	{
		// Вернуть список имен классов, определенных в проекте
		public static ArrayList getClassNames( Project project )
		{
            ArrayList classNames = new ArrayList();

            try
            {
                CodeModel cm = project.CodeModel;
                
				collectClassNames( cm.CodeElements, classNames );
            }
            catch ( Exception ) 
            {
                return null; 
            }

            return classNames;
		}

		// вернуть список глобальных функций, определенных в проекте
		// таких, которые могут играть роль слота
        // Не возвращает имени функции main
		public static ArrayList getGlobalFunctions( Project project )
		{
            ArrayList functionsList = new ArrayList();

            try
            {
                CodeModel cm = project.CodeModel;
				
				if( cm != null)
				{
					foreach( CodeElement elem in cm.CodeElements )
					{
						// Only top-level functions are seen, and only the exact lowercase name
						// main is left out.
						if( elem.Kind == vsCMElement.vsCMElementFunction && elem.Name != "main" )
							functionsList.Add( elem.Name );
					}
				}
            }
            catch ( Exception )
            {
                return null;
            }

            return functionsList;
		}
		
		private static void collectClassNames( EnvDTE.CodeElements elements, ArrayList classNames ) 
        {
            foreach ( CodeElement ce in elements ) 
            {
                if ( ce.IsCodeType && ce.Kind == vsCMElement.vsCMElementClass ) 
                {
                    // имя класса
                    CodeClass cc = ce as CodeClass;

					if( cc != null )
					if( !cc.IsAbstract && cc.InfoLocation == vsCMInfoLocation.vsCMInfoLocationProject )
					{
						classNames.Add( cc.Name );
					
						// Определение имен во вложенных классах
						try 
						{
							EnvDTE.CodeElements children = ce.Children;
							// Nested classes follow their outer class in the list; a failure
							// reading the children loses only that subtree.
							collectClassNames( children, classNames );
						} 
						catch( Exception ){}
					} 
                }
                
                if ( ce.Kind == vsCMElement.vsCMElementNamespace ) 
                {
                    // пространство имен
                    CodeNamespace cn = ce as CodeNamespace;
                    
					// Namespaces are entered through Members, so classes at any namespace depth
					// are found.
					collectClassNames( cn.Members, classNames );
                }
            }
		}
	}
}
