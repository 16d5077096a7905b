using Microsoft.VisualStudio.VCProjectEngine;

namespace Dalvelix
{
    /// <summary>
    /// Performs tasks such as creating empty projects, adding files to 
    /// projects, setting configuration and platform settings on a project,
    /// etc.
    /// </summary>    
    public abstract class IProjectBuilder
    {
        /// <summary>
        /// Default c'tor
        /// </summary>
        protected IProjectBuilder()
        {
        }
        // public protocol
        public abstract EnvDTE.Project createEmptyProject(string projectName, string projectDir);
        /// <summary>
        /// Applies the settings held in configSection to prj. The bool result is the
        /// implementation's own report of success.
        /// </summary>
        public abstract bool setSettings(EnvDTE.Project prj, Section configSection);
        /// <summary>
        /// fileToAdd is passed as given. How the path is resolved is left to each implementation.
        /// </summary>
        public abstract void addFile(EnvDTE.Project prj, string fileToAdd);
    }
}
