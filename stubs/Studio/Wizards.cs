// Stand-in for the IDE (Visual Studio's automation model host): the empty-project wizards a .vsz file
// names (C++, C# and the add-in's own VB one), run through Solution.AddFromTemplate.
using System;
using System.IO;

namespace Studio
{
	public partial class SolutionModel
	{
		private const string VCPROJ = "<?xml version=\"1.0\" encoding=\"Windows-1252\"?>\r\n"
			+ "<VisualStudioProject ProjectType=\"Visual C++\" Version=\"7.10\" Name=\"{0}\" ProjectGUID=\"{1}\" Keyword=\"ManagedCProj\">\r\n"
			+ "\t<Platforms><Platform Name=\"Win32\"/></Platforms>\r\n\t<Configurations>\r\n"
			+ "\t\t<Configuration Name=\"Debug|Win32\" OutputDirectory=\"Debug\" IntermediateDirectory=\"Debug\" ConfigurationType=\"1\"/>\r\n"
			+ "\t\t<Configuration Name=\"Release|Win32\" OutputDirectory=\"Release\" IntermediateDirectory=\"Release\" ConfigurationType=\"1\"/>\r\n"
			+ "\t</Configurations>\r\n\t<References></References>\r\n\t<Files></Files>\r\n\t<Globals></Globals>\r\n</VisualStudioProject>\r\n";
		private const string MSBUILD_PROJ = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n"
			+ "<Project ToolsVersion=\"4.0\" DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n"
			+ "  <PropertyGroup>\r\n    <OutputType>Exe</OutputType>\r\n    <AssemblyName>{0}</AssemblyName>\r\n    <RootNamespace>{0}</RootNamespace>\r\n  </PropertyGroup>\r\n"
			+ "  <PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \">\r\n    <OutputPath>bin\\Debug\\</OutputPath>\r\n  </PropertyGroup>\r\n"
			+ "  <PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' \">\r\n    <OutputPath>bin\\Release\\</OutputPath>\r\n  </PropertyGroup>\r\n"
			+ "</Project>\r\n";

		/// <summary>
		/// Runs the empty-project wizard a .vsz names: writes an empty project of its language into
		/// destination, adds it to the solution and raises ProjectAdded. Like the IDE for a wizard, it
		/// returns null; callers find the project by name. Exclusive (a new solution) is not offered.
		/// </summary>
		public ProjectModel AddFromTemplate(string fileName, string destination, string projectName, bool exclusive)
		{
			string vsz = Path.GetFullPath(Paths.local(fileName));
			if (!File.Exists(vsz))
				throw new FileNotFoundException("The template file was not found.", vsz);
			string kind, ext;
			switch (Path.GetFileName(vsz).ToLower())
			{
				case "mc++emptyproj.vsz": kind = ProjectModel.CPP_KIND; ext = ".vcproj"; break;
				case "csharpempty.vsz": kind = ProjectModel.CSHARP_KIND; ext = ".csproj"; break;
				case "dalvelixemptyproject.vsz": kind = ProjectModel.VB_KIND; ext = ".vbproj"; break;
				default: throw new NotImplementedException("Wizard " + vsz);
			}
			string dir = Path.GetFullPath(Paths.local(destination));
			string file = Path.Combine(dir, projectName + ext);
			string guid = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
			Directory.CreateDirectory(dir);
			File.WriteAllText(file, String.Format(ext == ".vcproj" ? VCPROJ : MSBUILD_PROJ, projectName, guid));
			addProject(ProjectModel.load(this, kind, projectName, file, guid));
			return null;
		}
	}
}
