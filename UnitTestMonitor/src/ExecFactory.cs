/*
 * Maps runner names to IExec classes found by reflection and builds them on demand. The
 * ExecFactory constructor scans the executing assembly for classes marked with the execute
 * attribute and keys each class by its name. create looks up a name and calls that class's
 * constructor taking the DTE, the output pane and a config string. It falls back to "generic" when
 * the name is unknown or the class lacks that constructor. GenericExec runs a project's configured
 * command and counts an exit code of zero as success.
 */
namespace UnitTestMonitor {
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Reflection;

    using Dalvelix;
    using Dalvelix.AnyUnit;   

    /// <summary>
    /// Marks an IExec class with the name that create uses to find it and the project kind it
    /// serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class execute : System.Attribute {
	    private string m_name;
	    private string m_kind;

	    public execute(string execName, string prjKind) {
		    m_name = execName;
		    m_kind = prjKind;
	    }

	    public string name { get { return m_name; } }
	    public string kind { get { return m_kind; } }
    }

    public class ExecFactory {
	    private System.Collections.SortedList m_execs = new SortedList();

	    public ExecFactory() {
		    Assembly assembly = Assembly.GetExecutingAssembly();
		    
		    Type[] types = assembly.GetTypes();
		    foreach (Type each_type in types) {
			    object[] attributes = each_type.GetCustomAttributes(false);
			    foreach(object attrib in attributes) {
				    if (attrib is execute) {
					    execute conf_attrib = attrib as execute;
					    // SortedList.Add throws on a duplicate key, so two classes sharing one
					    // execute name make the constructor fail.
					    m_execs.Add(conf_attrib.name, each_type);
				    }
			    }
		    }
	    }

	    public IExec create(
		    string execType, 
		    EnvDTE._DTE appObject, 
		    EnvDTE.OutputWindowPane pane, 
		    string config)
	    {
		    // A name that is not in the list yields null here and drops through to the generic
		    // fallback.
		    Type exec_type = m_execs[execType] as Type;
		    if (exec_type != null) {
			    ConstructorInfo exec_ctor = exec_type.GetConstructor(new Type[] { 
					    typeof(EnvDTE._DTE),
					    typeof(EnvDTE.OutputWindowPane),
					    typeof(string) } );
			    if (exec_ctor != null) {
				    return exec_ctor.Invoke(new object[] { 
							    appObject,
							    pane,
							    config } ) as IExec;
			    }
		    }

		    // Unknown names and classes without the three-argument constructor both end here and
		    // are served by the "generic" class.
		    return create("generic", appObject, pane, config);
	    }

	    public System.Collections.ArrayList getTestRunnersForKind(string prjKind) {
		    System.Collections.ArrayList res = new ArrayList();

		    // Values come out in key order, so the returned names are sorted.
		    foreach (Type each_type in m_execs.Values) {
			    object[] attributes = each_type.GetCustomAttributes(false);
			    foreach(object attrib in attributes) {
				    if (attrib is execute) {
					    execute conf_attrib = attrib as execute;
					    // ALL_PROJECT_KIND matches every project kind, so "generic" appears
					    // in every list.
					    if (conf_attrib.kind == prjKind || conf_attrib.kind == VsProjectHelper.ALL_PROJECT_KIND) {
						    res.Add(conf_attrib.name);
					    }
				    }
			    }
		    }

		    return res;
	    }
    }

    [execute("generic", VsProjectHelper.ALL_PROJECT_KIND)]
    public class GenericExec : IExec {
	    private EnvDTE._DTE m_appObject;
	    private EnvDTE.OutputWindowPane m_pane;

	    public GenericExec(
		    EnvDTE._DTE appObject, 
		    EnvDTE.OutputWindowPane pane, 
		    string config)
	    {
		    m_appObject = appObject;
		    m_pane = pane;			
	    }

	    /// <summary>
	    /// A null project, or one whose Object is null because it is not loaded, returns a "No
	    /// project" result without starting a process.
	    /// </summary>
	    public TestResults run(EnvDTE.Project prj) {
		    if (prj == null) { 
			    return new TestResults("No project");
		    }
    	
		    if (prj.Object == null) { // can't run them because project is not loaded
			    return new TestResults("No project");
		    }

		    TestResults result = new TestResults(prj.Name);
		    
		    string command = Dalvelix.VsProjectHelper.command(prj);
		    string working_dir = Dalvelix.VsProjectHelper.workingDir(prj);
		    string arguments = Dalvelix.VsProjectHelper.commandArgs(prj);

		    // Macros in the command, working directory and arguments are expanded against the
		    // current solution and this project before the process starts.
		    VsMacroHelper.Context context = new VsMacroHelper.Context(m_appObject.Solution, prj);
		    command = VsMacroHelper.expand(context, command);
		    working_dir = VsMacroHelper.expand(context, working_dir);
		    arguments = VsMacroHelper.expand(context, arguments);

		    VsProcess proc = new VsProcess(command, arguments, working_dir, true);
		    // exit_code starts at -1, so if proc.run throws the result stays failed; only an exit
		    // code of 0 marks the root as passed.
		    int exit_code = -1;
		    try {
			    if (m_pane != null) {
				    m_pane.OutputString("Executing test project " + prj.Name + "..." + Environment.NewLine);
			    }

			    exit_code = proc.run();
			    if (m_pane != null) {
				    m_pane.OutputString(proc.output);
			    }
		    }
		    catch(Exception ex) {
			    Tracer.error("test failed with exception {0}", ex.Message);
			    Tracer.error("\t stack trace: {0}", ex.StackTrace);
		    }

		    if (exit_code == 0) {
			    result.root.status = true;
		    }
		    // The process output is copied into the result whether or not the run succeeded or
		    // threw.
		    result.output = proc.output;
    		
		    return result;
	    }
    } // class GenericExec	
} // namespace UnitTestMonitor
