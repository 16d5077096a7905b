// Stand-in for the IDE (Visual Studio's automation model host): SolutionBuild.BuildProject, which
// compiles a project with real compilers (C# with Mono's mcs, VB with the .NET SDK's vbc, C++ with
// g++), writes their messages to the Output window's Build pane and raises the BuildEvents.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Studio
{
	public partial class SolutionBuildModel
	{
		/// <summary>
		/// Builds one project in the configuration named as the solution's, as the IDE does; the
		/// project's dependencies are not built.
		/// </summary>
		public void BuildProject(string solutionConfiguration, string projectUniqueName, bool waitForBuildToFinish)
		{
			ProjectModel project = (ProjectModel) m_solution.Item(projectUniqueName);
			ConfigurationModel config = project.ConfigurationManager.Item(solutionConfiguration, null);
			BuildEventsModel events = m_solution.DTE.Events.buildEvents;
			OutputWindowPaneModel pane = buildPane();
			events.raiseBuildBegin(EnvDTE.vsBuildScope.vsBuildScopeProject, EnvDTE.vsBuildAction.vsBuildActionBuild);
			events.raiseBuildProjConfigBegin(projectUniqueName, config.ConfigurationName, config.PlatformName, solutionConfiguration);
			pane.OutputString("------ Build started: Project: " + project.Name + ", Configuration: " + config.ConfigurationName + " ------\r\n");
			bool success = project is VcProjectModel ? buildCpp((VcProjectModel) project, config.ConfigurationName, pane)
				: buildManaged((MsBuildProjectModel) project, config, pane);
			pane.OutputString("Build: " + (success ? "1 succeeded, 0 failed" : "0 succeeded, 1 failed") + "\r\n");
			events.raiseBuildProjConfigDone(projectUniqueName, config.ConfigurationName, config.PlatformName, solutionConfiguration, success);
			events.raiseBuildDone(EnvDTE.vsBuildScope.vsBuildScopeProject, EnvDTE.vsBuildAction.vsBuildActionBuild);
		}

		private OutputWindowPaneModel buildPane()
		{
			OutputWindowPanesModel panes = m_solution.DTE.Windows.output.OutputWindowPanes;
			foreach (OutputWindowPaneModel p in panes.items)
				if (p.Name == "Build")
					return p;
			return panes.Add("Build");
		}

		#region C# and VB
		/// <summary>
		/// Compiles the project's .cs or .vb files into OutputPath against its references: a hint path,
		/// a file of that name beside the stand-in (copied to the output, as Copy Local does), or a
		/// framework assembly.
		/// </summary>
		private static bool buildManaged(MsBuildProjectModel project, ConfigurationModel config, OutputWindowPaneModel pane)
		{
			bool vb = project.Kind == ProjectModel.VB_KIND;
			string outDir = Path.Combine(project.directory, Paths.local((string) config.Properties.values["OutputPath"]));
			string type = project.outputType;
			Directory.CreateDirectory(outDir);
			StringBuilder args = new StringBuilder();
			args.AppendFormat("-target:{0} -out:\"{1}\"", type == "" ? "exe" : type, Path.Combine(outDir, (string) project.computed("OutputFileName")));
			if (config.Properties.values["DebugSymbols"] as string == "true")
				args.Append(" -debug");
			string own = AppDomain.CurrentDomain.BaseDirectory;
			foreach (ReferenceModel r in ((VSProjectModel) project.Object).References.items)
			{
				string path = r.hintPath != null ? r.Path : Path.Combine(own, r.Name + ".dll");
				if (!File.Exists(path))
					path = r.Name + ".dll";
				else if (r.hintPath == null)
					File.Copy(path, Path.Combine(outDir, Path.GetFileName(path)), true);
				args.AppendFormat(" -r:\"{0}\"", path);
			}
			foreach (string file in sources(project.ProjectItems, vb ? ".vb" : ".cs"))
				args.AppendFormat(" \"{0}\"", file);
			if (!vb)
				return run("mcs", args.ToString(), project.directory, pane);
			// Mono's vbnc is not packaged here: the SDK's vbc, against Mono's framework assemblies.
			string framework = Path.GetDirectoryName(typeof(object).Assembly.Location);
			return run("dotnet", "\"" + vbc() + "\" -nologo -sdkpath:\"" + framework + "\" " + args, project.directory, pane);
		}

		/// <summary>
		/// The newest .NET SDK's VB compiler.
		/// </summary>
		private static string vbc()
		{
			StringBuilder output = new StringBuilder();
			start("dotnet", "--list-sdks", null, output);
			string[] lines = output.ToString().Trim().Split('\n');
			string last = lines[lines.Length - 1];
			int bracket = last.IndexOf('[');
			return Path.Combine(last.Substring(bracket + 1).TrimEnd(']', '\r', ' '), last.Substring(0, bracket).Trim(), "Roslyn", "bincore", "vbc.dll");
		}
		#endregion

		#region C++
		/// <summary>
		/// Compiles the project's sources with g++ into the intermediate folder, then links the
		/// program (VCLinkerTool) or archives the static library (VCLibrarianTool) named by the
		/// configuration's tool settings.
		/// </summary>
		private static bool buildCpp(VcProjectModel project, string configName, OutputWindowPaneModel pane)
		{
			VcConfigurationModel config = null;
			foreach (VcConfigurationModel c in ((VcProjectObjectModel) project.Object).configurations.items)
				if (c.ConfigurationName == configName)
					config = c;
			Hashtable vars = new Hashtable();
			vars["SolutionDir"] = Path.GetDirectoryName(project.solution.FullName) + Path.DirectorySeparatorChar;
			vars["SolutionName"] = Path.GetFileNameWithoutExtension(project.solution.FullName);
			vars["ProjectDir"] = project.directory + Path.DirectorySeparatorChar;
			vars["ProjectName"] = project.Name;
			vars["ConfigurationName"] = configName;
			vars["PlatformName"] = config.platform;
			vars["OutDir"] = expand(vars, config.bag["OutputDirectory"]);
			vars["IntDir"] = expand(vars, config.bag["IntermediateDirectory"]);
			bool lib = config.bag["ConfigurationType"] as string == "4";
			Hashtable compiler = config.tool("VCCLCompilerTool").bag;
			Hashtable linker = config.tool(lib ? "VCLibrarianTool" : "VCLinkerTool").bag;

			string intDir = Path.Combine(project.directory, (string) vars["IntDir"]);
			Directory.CreateDirectory(intDir);
			StringBuilder args = new StringBuilder("-c");
			foreach (string dir in list(expand(vars, compiler["AdditionalIncludeDirectories"]), ";,"))
				args.AppendFormat(" -I\"{0}\"", Path.Combine(project.directory, dir));
			foreach (string define in list(expand(vars, compiler["PreprocessorDefinitions"]), ";,"))
				args.AppendFormat(" -D\"{0}\"", define);
			StringBuilder objects = new StringBuilder();
			foreach (string file in sources(project.ProjectItems, ".cpp", ".cxx", ".cc", ".c"))
			{
				args.AppendFormat(" \"{0}\"", file);
				objects.AppendFormat(" \"{0}.o\"", Path.GetFileNameWithoutExtension(file));
			}
			if (!run("g++", args.ToString(), intDir, pane))
				return false;

			string output = Path.Combine(project.directory, expand(vars, linker["OutputFile"]));
			Directory.CreateDirectory(Path.GetDirectoryName(output));
			if (lib)
				return run("ar", "rcs \"" + output + "\"" + objects, intDir, pane);
			StringBuilder link = new StringBuilder("-o \"" + output + "\"" + objects);
			foreach (string dir in list(expand(vars, linker["AdditionalLibraryDirectories"]), ";,"))
				link.AppendFormat(" -L\"{0}\"", Path.Combine(project.directory, dir));
			foreach (string library in list(expand(vars, linker["AdditionalDependencies"]), " ;"))
				link.Append(" -l" + Path.GetFileNameWithoutExtension(library));
			return run("g++", link.ToString(), intDir, pane);
		}

		/// <summary>
		/// A setting with its $(Name) macros replaced until none is left that vars knows, with the
		/// platform's separators.
		/// </summary>
		private static string expand(Hashtable vars, object setting)
		{
			string s = setting as string ?? "";
			string previous = null;
			while (s != previous)
			{
				previous = s;
				foreach (DictionaryEntry v in vars)
					s = s.Replace("$(" + v.Key + ")", (string) v.Value);
			}
			return Paths.local(s);
		}

		private static string[] list(string setting, string separators)
		{
			return setting.Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		}
		#endregion

		/// <summary>
		/// The full names of the project's files with one of the extensions, folders included.
		/// </summary>
		private static ArrayList sources(ProjectItemsModel items, params string[] extensions)
		{
			ArrayList files = new ArrayList();
			foreach (ProjectItemModel item in items.items)
			{
				if (item.Kind == ProjectItemModel.FILE_KIND && Array.IndexOf(extensions, Path.GetExtension(item.fullName).ToLower()) >= 0)
					files.Add(item.fullName);
				files.AddRange(sources(item.ProjectItems, extensions));
			}
			return files;
		}

		/// <summary>
		/// Runs a compiler and writes what it printed to the pane; true when it exits with 0.
		/// </summary>
		private static bool run(string program, string args, string workingDir, OutputWindowPaneModel pane)
		{
			StringBuilder output = new StringBuilder();
			int code = start(program, args, workingDir, output);
			pane.OutputString(output.ToString());
			return code == 0;
		}

		private static int start(string program, string args, string workingDir, StringBuilder output)
		{
			Process p = new Process();
			p.StartInfo.FileName = program;
			p.StartInfo.Arguments = args;
			p.StartInfo.WorkingDirectory = workingDir;
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.RedirectStandardError = true;
			p.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e) { if (e.Data != null) lock (output) output.Append(e.Data).Append("\r\n"); };
			p.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e) { if (e.Data != null) lock (output) output.Append(e.Data).Append("\r\n"); };
			p.Start();
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			// The IDE's window stays responsive while a build is awaited.
			while (!p.WaitForExit(50))
				System.Windows.Forms.Application.DoEvents();
			p.WaitForExit();
			return p.ExitCode;
		}
	}
}
