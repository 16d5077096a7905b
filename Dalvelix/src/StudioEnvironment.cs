using System;
using System.IO;

namespace Dalvelix
{
/// <summary>
/// Wraps the IDE object and caches the current document, project, selection and project item, which
/// doUpdate refreshes.
/// </summary>
public class StudioEnvironment
{

	private EnvDTE._DTE  m_env;
	private static string STUDIO_INSTALL_DIR_KEY_NAME = "InstallDir";
	private static string ADDINS = "Addins";
	
	//AddIn name, used to identify the addin to VS
	private string m_addInName;
	//Menu name
	private string m_addInMenuName;
	//settings name
	private string m_settingsName;
	//selected item from the solution window
	private EnvDTE.SelectedItem m_selectedItem;
	//build status from IDE build
	private bool m_buildStatus;
	//has the solution been opened?
	private bool m_solutionOpened;
    private bool m_justInstalled = false;
    private bool m_connecting = false;
    bool m_commandLineMode = false;

    public StudioEnvironment(object applicationObject, object addIn, String addInName,
                                                         String menuName, String settingsName)
    {
        m_env = (EnvDTE._DTE) applicationObject;
        m_addIn = (EnvDTE.AddIn) addIn;
        m_addInName = addInName;
        m_addInMenuName = menuName;
        m_settingsName = settingsName;
    }

    public bool justInstalled
    {
        get
        {
            return m_justInstalled;
        }
        set
        {
            m_justInstalled = value;
        }
    }

    public bool connecting
    {
        get
        {
            return m_connecting;
        }
        set
        {
            m_connecting = value;
        }
    }

		// solution
		public EnvDTE.Solution currentSolution
		{
		get 
		{ 
		if ( m_env != null )
			return m_env.Solution; 
		return null;
		} 
		}

		// common VS window names
		public string codeWindowName 
				{ get { return "Code Window"; } }
		public string classViewProjectName 
				{ get { return "Class View Project"; } }
		public string classViewItemName 
				{ get { return "Class View Item"; } }
		public string solutionExplorerSolutionName 
				{ get { return "Solution"; } }
		public string solutionExplorerItemName 
				{ get { return "Item"; } }
		public string solutionExplorerProjectName 
				{ get { return "Project"; } }
		public string objectBrowserObjectsPaneName 
				{ get { return "Object Browser Objects Pane"; } }
		public string objectBrowserMembersPaneName 
				{ get { return "Object Browser Members Pane"; } }
		public string crossProjectMultiProjectName 
				{ get { return "Cross Project Multi Project"; } }

		// save every modified document
		public void saveModifiedFiles()
		{
		// DTE collections are 1-based, so the loop runs from 1 to Count inclusive.
		for (int i = 1; i <= appObject.Documents.Count; i++)
				{
				EnvDTE.Document doc = appObject.Documents.Item(i);
				// Saving under the document's own FullName writes it in place.
				if (!doc.Saved)
						doc.Save(doc.FullName);
				}
		}

		/// <summary>
		/// The current-user hive is tried first. If that key exists but lacks InstallDir, the
		/// local-machine value is returned, even when it is null.
		/// </summary>
		public static string getVisualStudioInstallPath(EnvDTE._DTE appObject)
		{
            Microsoft.Win32.RegistryKey currentUserKey = 
            Microsoft.Win32.Registry.CurrentUser.OpenSubKey(appObject.RegistryRoot);
			if (currentUserKey != null)
			{
				//Try the current user first 
				String installDir = currentUserKey.GetValue(STUDIO_INSTALL_DIR_KEY_NAME) as String;
				currentUserKey.Close();
				if (installDir != null)
				{
					Tracer.detail("StudioEnvironment.getVisualStudioInstallPath(): " + installDir);
					return installDir;
				}
			}
            Microsoft.Win32.RegistryKey localMachineKey = 
            Microsoft.Win32.Registry.LocalMachine.OpenSubKey(appObject.RegistryRoot);
			if (localMachineKey != null)
			{
					//Either admin install or per-user install if their 
					//current user settings aren't to their liking...
					String installDir = localMachineKey.GetValue(STUDIO_INSTALL_DIR_KEY_NAME) as String;
					localMachineKey.Close();
					Tracer.detail("StudioEnvironment.getVisualStudioInstallPath(): " + installDir);
					return installDir;
			}
			Tracer.error("StudioEnvironment.getVisualStudioInstallPath(): returning NULL!");
			return null;
		}
	
		//Handy way to get the addin we need no matter what the install type is.
		public Microsoft.Win32.RegistryKey currentUserAddinKey
		{
		get
		{
            // Tries write access first and falls back to read-only if opening for write throws.
            Microsoft.Win32.RegistryKey openkey = 
            Microsoft.Win32.Registry.CurrentUser.OpenSubKey(m_env.RegistryRoot);
			if (openkey != null)
				{
				Microsoft.Win32.RegistryKey addInSettingsKey = 
				openkey.OpenSubKey(StudioEnvironment.ADDINS);
				if (addInSettingsKey != null)
					{
					Microsoft.Win32.RegistryKey aKey = null;
					try
						{
						aKey = addInSettingsKey.OpenSubKey(addInName, true);//for write
						if (aKey != null) 
						Tracer.detail("StudioEnvironment.currentUserAddinKey(): "
						+ aKey.Name + " opened for writing");
						else Tracer.detail("StudioEnvironment.currentUserAddinKey(): " + "null");
						}
					catch(Exception)
						{
						aKey = addInSettingsKey.OpenSubKey(addInName);//for read
						if (aKey != null) 
						Tracer.detail("StudioEnvironment.currentUserAddinKey(): "
						+ aKey.Name + " opened read-only");
						else Tracer.detail("StudioEnvironment.currentUserAddinKey(): " + "null");
						}
					// May be null when the add-in subkey is missing; the error trace is written
					// only when the root or Addins key is missing.
					return aKey;
					}
				}
			Tracer.error("StudioEnvironment.currentUserAddinKey(): "
				+ "failed to open registry root!");
			return null;
			}
		}
	
		public Microsoft.Win32.RegistryKey localMachineAddinKey
		{
		get
		{
            Microsoft.Win32.RegistryKey openkey = 
            Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_env.RegistryRoot);
			if (openkey != null)
				{
				Microsoft.Win32.RegistryKey addInSettingsKey = 
				openkey.OpenSubKey(StudioEnvironment.ADDINS);
				if (addInSettingsKey != null)
					{
					Microsoft.Win32.RegistryKey aKey = null;
					try
						{
						aKey = addInSettingsKey.OpenSubKey(addInName, true);//for write
						if (aKey != null) 
						Tracer.detail("StudioEnvironment.localMachineAddinKey(): " 
						+ aKey.Name + " opened for writing");
						else Tracer.detail("StudioEnvironment.localMachineAddinKey(): " + "null");
						}
					catch(Exception)
						{
						aKey = addInSettingsKey.OpenSubKey(addInName);//for read
						if (aKey != null)
						Tracer.detail("StudioEnvironment.localMachineAddinKey(): " 
						+ aKey.Name + " opened read-only");
						else Tracer.detail("StudioEnvironment.localMachineAddinKey(): " + "null");
						}
					// Unlike the current-user variant, a missing add-in subkey also reaches the
					// error trace.
					if (aKey != null)
						return aKey;
					}
				}
			Tracer.error("StudioEnvironment.localMachineAddinKey(): "
				+ "failed to open registry root!");
			return null;
			}
		}
	
		public bool isCurrentUserInstall
		{
		get
		{	
		// Reported as a current-user install unless the local-machine add-in key exists and has a
		// subkey named by the settings name.
		Microsoft.Win32.RegistryKey aKey = localMachineAddinKey;
		bool isCurrentUser = true;
		if (aKey != null)
		{
			Microsoft.Win32.RegistryKey settingsKey = aKey.OpenSubKey(m_settingsName);
			isCurrentUser = settingsKey == null;
			if (settingsKey != null)
				settingsKey.Close();
			aKey.Close();
		}
		Tracer.detail("StudioEnvironment.isCurrentUserInstall(): " + isCurrentUser);
		return isCurrentUser;
		}
		}
	
		public Microsoft.Win32.RegistryKey registryAddInKey
		{
		get
		{
		// Chooses the hive by isCurrentUserInstall, so both key properties are read on each
		// access.
		if (isCurrentUserInstall)
			return currentUserAddinKey;
		else
			return localMachineAddinKey;
		}
		}
	
		public string homeDir
		{
		get
		{
		// The install path is read only from the local-machine hive, whatever the install type;
		// null when absent.
		Microsoft.Win32.RegistryKey aKey = localMachineAddinKey;
		string home = null;
		if (aKey != null)
		{
			home = aKey.GetValue("InstallPath") as string;
			aKey.Close();
		}
		Tracer.detail("StudioEnvironment.homeDir(): " + home);
		return home;
		}
		}

	public EnvDTE.SelectedItem selectedItem
	{
		get
		{ return m_selectedItem; }
		set
		{ m_selectedItem = value; }
	}

	public bool buildStatus
	{
		get
		{ return m_buildStatus; }
		set
		{ m_buildStatus = value; }
	}

	public bool solutionOpened
	{
		get
		{ return m_solutionOpened; }
		set
		{ m_solutionOpened = value; }
	}

	public bool commandLineMode
	{
		get
		{ return m_commandLineMode; }
		set
		{ m_commandLineMode = value; }
	}

	// the IDE addin from the environment, i.e. ME
	private EnvDTE.AddIn m_addIn;
	// the active project from VS
	private EnvDTE.Project m_project;
	private EnvDTE.Document m_document = null;
	private EnvDTE.TextSelection m_selection = null;
	private EnvDTE.ProjectItem m_projectItem;
	private EnvDTE.FileCodeModel m_fileCodeModel = null;
	private EnvDTE.CodeElement m_codeElement = null;

	
	public EnvDTE.CodeElement codeElement {
	get
	{
		return m_codeElement;
	}
	}

    public EnvDTE._DTE appObject { get { return m_env; } }
    public EnvDTE.AddIn addIn { get { return m_addIn; } }
    public string addInName { get { return m_addInName; } }
    public string addInMenuName { get { return m_addInMenuName; } }

	public EnvDTE.ProjectItem projectItem
	{
	get
		{ return m_projectItem; }
	}

	/**
	* Code model of the project of the active window.
	*/
	public EnvDTE.CodeModel projectCodeModel
	{
	get
		{
		if (m_env.ActiveWindow.Project == null)
			return null;
		try
			{
			// Reading CodeModel can throw for some projects, and that case returns null.
			return m_env.ActiveWindow.Project.CodeModel;
			}
		catch (Exception)
			{
			return null;
			}
		}
	}
		
	public bool inCodeWindow
    {
        get
        {
            Microsoft.VisualStudio.CommandBars.CommandBar codewindow =
             ((Microsoft.VisualStudio.CommandBars._CommandBars)m_env.CommandBars)["Code Window"];
			/**
			  * I really am having trouble getting the ActiveWindow to match
			  * the "Code Window" that Microsoft documentation says to look for.
			  * .Kind of "Document" also seems the same as being in the Code Window.
			  */
			bool isCodeWindow = m_env.ActiveWindow == codewindow
							  || m_env.ActiveWindow.Kind == "Document";
			//I use this object for now to mean OPEN DOCUMENT not specifically
			//the "Code Window" object...
			return isCodeWindow;
        }
    }
	/**
	* File Code Model
	*/
	public EnvDTE.FileCodeModel fileCodeModel
	{
	get
		{
		return m_fileCodeModel;
		}
	}
	
	/**
	* Get selected element from Class View tree.
	*/
	public EnvDTE.CodeElement selectedElementInClassView()
  {
	/*If you are not in the class view window don't give a value*/
    if (!inClassViewWindow || m_env.SelectedItems == null)
        return null;
		
    EnvDTE.SelectionContainer container = m_env.SelectedItems.SelectionContainer;

    if (container == null)
        return null;
 
    // SelectionContainer items are 1-based, so this is the first selected object; a non-code
    // element yields null.
    object obj = container.Item(1);

    if (obj == null)
        return null;

    return obj as EnvDTE.CodeElement;
  }

	public bool inObjectBrowserWindow
	{
	get { return inWindow(EnvDTE.Constants.vsWindowKindObjectBrowser); }
	}
	
	/**
	* A method to create a command bar from a name
	*
	* On Failure, returns a null pointer
	*/
	public Microsoft.VisualStudio.CommandBars.CommandBar getCommandBar(string cmdBarName)
	{
		if (cmdBarName == null)
			return null;
		return ((Microsoft.VisualStudio.CommandBars._CommandBars)
		appObject.CommandBars)[cmdBarName];
	}

	/**
	* Used to get current project
	*/
	public EnvDTE.Project currentProject
	{
		get
		{ return m_project; }
		set
		{ m_project = value; }
	}
	/**
	  * Used to get current document.
	  */
	public EnvDTE.Document currentDocument
	{
	get
		{ return m_document; }
	}
	/**
	  * Used to get selection(s).
	  */
	public EnvDTE.TextSelection currentSelection
	{
	get
		{ return m_selection; }
	}
	
	/**
	* Checks whether the active window is the window of the given kind.
	*/
	private bool inWindow(string kind)
	{
		EnvDTE.Window temporaryWindow = 
			m_env.Windows.Item(kind);
		return m_env.ActiveWindow == 
			temporaryWindow;
	}

	/**
	* This method will update all the interface member variables
	* according to the context.
	*/
	public void doUpdate()
    {
				//Do necessary resets.
				m_selection = null;
				EnvDTE.Project foundProject = null;
				m_projectItem = null; //always obtained from independent model below
				m_fileCodeModel = null;//always obtained from below...
				m_codeElement = null;//always obtained from below...
				// Runs after the resets, so command-line mode clears the selection and project
				// item but keeps the previous document, selected item and project.
				if (commandLineMode == true)
					return;//for now, don't suddenly commit to using these.
				// m_document takes ActiveDocument, which may be null, on every call outside
				// command-line mode.
				m_document = m_env.ActiveDocument;
				//Get Document and stuff.
				if (inCodeWindow && m_document != null)
				{
                                        m_projectItem = m_document.ProjectItem;
                                        if (m_projectItem != null)
                                        {
						//Get Project
                                                    foundProject = m_document.ProjectItem.ContainingProject;
						    m_selection = 
						    m_env.ActiveWindow.Selection as EnvDTE.TextSelection;
							// The code element is the function at the caret; the IDE throws when there is none.
							try
							{
								m_fileCodeModel = m_projectItem.FileCodeModel;
								m_codeElement = m_fileCodeModel.CodeElementFromPoint(m_selection.ActivePoint,
									EnvDTE.vsCMElement.vsCMElementFunction);
							}
							catch (Exception)
							{
							}
						}
				}
				else
				{
					/* Get Project */
				EnvDTE.SelectedItems items = m_env.SelectedItems;
				// With nothing selected, m_selectedItem keeps its value from the previous update.
				if (items.Count > 0)
				{
					m_selectedItem = items.Item(1);
					if (m_selectedItem != null)
						{
							foundProject = 
							m_selectedItem.Project;
							// Falls back to the item's containing project. If ProjectItem is null
							// the access throws, and the catch clears the current project.
							if (foundProject == null)
							try {
							foundProject = 
							m_selectedItem.ProjectItem.ContainingProject;
							}
							catch (Exception)
							{
							m_project = null;
							}
						}
				}
				}
				// A found project replaces the cached one; otherwise the previous project is kept.
				if (foundProject != null)
					m_project = foundProject;
	}
	
	public bool inClassViewWindow
    {
        get
        {
            return inWindow(EnvDTE.Constants.vsWindowKindClassView);
        }
    }
		
		    public bool inSolutionExplorerWindow
    {
			get
			{
            return inWindow(EnvDTE.Constants.vsWindowKindSolutionExplorer);
			}
		}
	
	/**
	* A public method to status the status bar at once...
	*/
	public void status(string format , params object [] args)
	{
		// String.Format throws FormatException when a placeholder has no matching argument.
		status(System.String.Format(format, args));
	}
	/**
	* A public method to status the status bar...
	*/
	public void status(string str)
	{
		appObject.StatusBar.Text = str;
	}

}//end StudioEnvironment

}
