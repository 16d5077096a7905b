/*
 * Finds a project in a Visual Studio solution by walking the solution's projects and returning the
 * first one that matches by display name, full name or unique name. A null solution, or no match,
 * gives null.
 */
using System;

namespace Dalvelix
{
    public class VsSolutionHelper
    {
        public static EnvDTE.Project getProjectByName(EnvDTE.Solution sol, string name)
        {
            if (sol == null  )
            {
                return null;
            }

            foreach (EnvDTE.Project proj in sol)
            {
                // Both sides are lowered before comparing, so the match ignores case. Projects
                // whose Object is null are skipped, and a null name throws once a candidate
                // reaches the comparison.
                if (proj != null && proj.Object != null && proj.Name.ToLower() == name.ToLower() )
                {
                    return proj;
                }
            }

            return null;
        }

        public static EnvDTE.Project getProjectByFullName(EnvDTE.Solution sol, string fullProjectName)
        {
            if (sol == null)
            {
                return null;
            }

            foreach (EnvDTE.Project proj in sol)
            {
                if (proj != null && proj.Object != null && proj.FullName.ToLower() == fullProjectName.ToLower())
                {
                    return proj;
                }
            }

            return null;
        }

        public static EnvDTE.Project getProjectByUniqueName(EnvDTE.Solution sol,string uniqueName )
        {
            if (sol == null )
            {
                return null;
            }

            foreach( EnvDTE.Project proj in sol )
            {
                // Unlike the other two lookups, this comparison is exact and case-sensitive.
                if ( proj != null && proj.Object != null && proj.UniqueName == uniqueName )
                { 
                    return proj;
                }
            }

            return null;
        }


    }
}
