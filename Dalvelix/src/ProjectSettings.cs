using System;
using System.Collections.Specialized;
using System.IO;

using EnvDTE;

namespace Dalvelix
{
	/// <summary>
	/// A base class for storing parameters per project.
	/// </summary>
	abstract public class IProjectSettings
	{
		/// <summary>
		/// Read variable from settings
		/// </summary>
		/// <param name="varName">Variable to read</param>
		/// <returns>Value of variable or NULL if the variable does not exist.</returns>
		abstract public string getVar(string varName);

		/// <summary>
		/// Write variable to settings
		/// </summary>
		/// <param name="varName">Variable name to set</param>
		/// <param name="varValue">Variable value</param>
		abstract public void setVar(string varName, string varValue);

		/// <summary>
		/// Check if the settings contain a variable.
		/// </summary>
		/// <param name="varName">Variable to read</param>
		/// <returns>True if the variable exists.</returns>
		abstract public bool hasVar(string varName);

		/// <summary>
		/// Remove variable from the project settings
		/// </summary>
		/// <param name="varName">Variable to remove</param>
		abstract public void removeVar(string varName);
	}

	/// <summary>
	/// Storage for the project settings in a file.
	/// The file is located besides the project file and has extension of .utm.
	/// </summary>
	public class FileProjectSettings : IProjectSettings
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="prj">Project to store the settings for.</param>
		public FileProjectSettings(Project prj)
		{
			// The project's FullName must be a file path; the settings file name is derived from
			// it.
			m_project = prj;
			// For "C:\src\App\App.csproj" this yields "App.utm", placed in "C:\src\App".
			string fileName = System.IO.Path.GetFileNameWithoutExtension(m_project.FullName) + ".utm";
			string dir = System.IO.Path.GetDirectoryName(m_project.FullName);
			m_filename = System.IO.Path.Combine(dir, fileName);
		}

		/// <summary>
		/// Read variable from settings
		/// </summary>
		/// <param name="varName">Variable to read</param>
		/// <returns>Value of variable or NULL if the variable does not exist.</returns>
		public override string getVar(string varName)
		{
			// The file is re-read on every call, so changes made outside this object are seen
			// immediately, at the cost of one file read per lookup.
			ListDictionary data = readFile();
			if (data.Contains(varName))
			{
				return data[varName] as string;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Find out if the variable exists in the settings.
		/// </summary>
		/// <param name="varName">Variable to find.</param>
		/// <returns>True if the variable exists.</returns>
		public override bool hasVar(string varName)
		{
			ListDictionary data = readFile();
			return data.Contains(varName);
		}

		/// <summary>
		/// Remove variable from settings
		/// </summary>
		/// <param name="varName">A name of the variable to remove.</param>
		public override void removeVar(string varName)
		{
			// The file is rewritten only when the variable was present, so removing an unknown
			// name leaves the file untouched.
			ListDictionary data = readFile();
			if (data.Contains(varName))
			{
				data.Remove(varName);
				writeFile(data);
			}
		}

		/// <summary>
		/// Add variable to settings. If variable exists, then its value is replaced. If it doesn't exist then variable is created.
		/// </summary>
		/// <param name="varName">A name of the variable.</param>
		/// <param name="varValue">A value to set</param>
		public override void setVar(string varName, string varValue)
		{
			// Read-modify-write of the whole file; two writers working at the same time can lose
			// each other's changes.
			ListDictionary data = readFile();
			// If the variable exists then this will just replace the value.
			// Otherwise it will create the variable.
			data[varName] = varValue;
			writeFile(data);
		}

		/// <summary>
		/// Read file data
		/// </summary>
		/// <returns>A dictionary of variable name to variable value</returns>
		private ListDictionary readFile()
		{
			// A missing file reads as empty, so getVar returns null and hasVar false until the
			// first setVar creates it.
			if (!File.Exists(m_filename))
			{
				return new ListDictionary();
			}
			ListDictionary data = new ListDictionary();
			using (StreamReader reader = new StreamReader(m_filename))
			{
				string line = reader.ReadLine();
				while (line != null)
				{
					// Only the first '=' splits the line, so values may themselves contain '=';
					// lines without '=' are skipped.
					int indexOfEqSign = line.IndexOf('=', 0);
					if (indexOfEqSign != -1)
					{
						string varName = line.Substring(0, indexOfEqSign).Trim();
						string varValue = line.Substring(indexOfEqSign + 1).Trim();
						// The indexer is used instead of Add, so a repeated name keeps its last
						// value rather than throwing.
						data[varName] = varValue;
					}
					line = reader.ReadLine();
				}
			}
			return data;
		}

		/// <summary>
		/// Write file with the given variables.
		/// </summary>
		/// <param name="vars">All variables</param>
		private void writeFile(ListDictionary vars)
		{
			// The file is overwritten in full each time, one "name = value" line per entry;
			// readFile trims the spaces back off.
			using (StreamWriter writer = new StreamWriter(m_filename))
			{
				string name;
				string val;
				foreach (System.Collections.DictionaryEntry entry in vars)
				{
					name = entry.Key as string;
					val = entry.Value as string;
					writer.WriteLine("{0} = {1}", name, val);
				}
			}

		}

		private Project m_project; // Project to store settings for.
		private string m_filename; // File to store settings in.
	}

	/// <summary>
	/// Base class for storing configuration on a per-user basis, like the IDE global storage does this.
	/// </summary>
	abstract public class IConfigurationStorage
	{
		/// <summary>
		/// Load variables from storage into the configuration.
		/// </summary>
		/// <param name="config">A configuration to load variables to.</param>
		abstract public void load(AddinConfiguration config);

		/// <summary>
		/// Save configuration to storage.
		/// </summary>
		/// <param name="config">A configuration to save variables from.</param>
		abstract public void save(AddinConfiguration config);

		/// <summary>
		/// Clear configuration in the storage
		/// </summary>
		/// <param name="config">A configuration to clear variables from</param>
		abstract public void clear(AddinConfiguration config);

		/// <summary>
		/// Clear configuration storage
		/// </summary>
		/// <param name="group">A configuration group to clear variables from.</param>
		public abstract void clear(Group group);
	}

	/// <summary>
	/// Storage that works with a plain text file for storage engine.
	/// </summary>
	public class FileStorage : IConfigurationStorage
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fileName">The name of the file to work with.</param>
		public FileStorage(string fileName)
		{
			m_filename = fileName;
		}

		/// <summary>
		/// Clear configuration in the storage
		/// </summary>
		/// <param name="config">A configuration to clear variables from</param>
		public override void clear(AddinConfiguration config)
		{
			// The file is truncated to a single blank line, which load skips because it has no
			// '='.
			using (StreamWriter wr = new StreamWriter(m_filename))
			{
				wr.WriteLine(" ");
			}
			config.main.clear();
		}

		/// <summary>
		/// Load variables from storage into the configuration.
		/// </summary>
		/// <param name="config">A configuration to load variables to.</param>
		public override void load(AddinConfiguration config)
		{
			// A missing file leaves the configuration unchanged rather than cleared.
			if (!File.Exists(m_filename))
			{
				return; // No variables yet.
			}

			using (StreamReader reader = new StreamReader(m_filename))
			{
				string line = reader.ReadLine();
				while (line != null)
				{
					// Splits on the first '=' only, so a value may itself contain '='.
					string[] nameAndVal = line.Split(new char[] { '=' }, 2);
					if (nameAndVal.Length == 2)
					{
						string name = nameAndVal[0].Trim();
						string val = nameAndVal[1].Trim();
						config.addVariable(new VariablePath(name), val);
					}
					line = reader.ReadLine();
				}
			}
		}

		/// <summary>
		/// Save configuration to storage.
		/// </summary>
		/// <param name="config">A configuration to save variables from.</param>
		public override void save(AddinConfiguration config)
		{
			using (StreamWriter writer = new StreamWriter(m_filename))
			{
				ListDictionary vars = new ListDictionary();
				// Flattens the main group into name/value pairs; the names are what load later
				// passes to VariablePath.
				Group.getVarsFromGroup(config.main, vars);
			
				string name;
				string val;
				foreach (System.Collections.DictionaryEntry entry in vars)
				{
					name = entry.Key as string;
					val = entry.Value as string;
					writer.WriteLine("{0} = {1}", name, val);
				}
			}
		}

		/// <summary>
		/// Clear configuration storage
		/// </summary>
		/// <param name="group">A configuration group to clear variables from.</param>
		public override void clear(Group group)
		{
			group.clear();
		}

		private string m_filename; // File to store variables in.
	}

	/// <summary>
	/// Project settings that are stored in the IDE global storage.
	/// </summary>
	public class GlobalsProjectSettings : IProjectSettings
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="prj">A project to work with.</param>
		public GlobalsProjectSettings(Project prj)
		{
			m_project = prj;
		}

		/// <summary>
		/// Read variable from settings
		/// </summary>
		/// <param name="varName">Variable to read</param>
		/// <returns>Value of variable or NULL if the variable does not exist.</returns>
		public override string getVar(string varName)
		{
			// Returns null when the value is not in the project globals, matching the base class
			// contract.
			return VsProjectHelper.getProjectGlobalsValue(m_project, varName);
		}

		/// <summary>
		/// Check if the settings contain a variable.
		/// </summary>
		/// <param name="varName">Variable to find</param>
		/// <returns>True if the variable exists.</returns>
		public override bool hasVar(string varName)
		{
			// Existence is inferred from a non-null value, so a stored null reads as absent.
			return VsProjectHelper.getProjectGlobalsValue(m_project, varName) != null;
		}

		/// <summary>
		/// Write variable to settings
		/// </summary>
		/// <param name="varName">Variable name to set</param>
		/// <param name="varValue">Variable value</param>
		public override void setVar(string varName, string varValue)
		{
			VsProjectHelper.setProjectGlobalsValue(m_project, varName, varValue, true);
		}

		/// <summary>
		/// Remove variable from the project settings
		/// </summary>
		/// <param name="varName">Variable to remove</param>
		public override void removeVar(string varName)
		{
			// The value is set empty and marked not to persist, so it disappears once the project
			// globals are saved.
			VsProjectHelper.setProjectGlobalsValue(m_project, varName, "", false);
		}

		private Project m_project; // Project to work with.
	}

	/// <summary>
	/// Keeps the add-in configuration in the IDE Globals object, with one variable per flattened
	/// configuration path.
	/// </summary>
	public class GlobalsStorage : IConfigurationStorage
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="varStorage">The storage that is associated with this object to work with.</param>
		public GlobalsStorage(Globals varStorage)
		{
			m_storage = varStorage;
		}

		/// <summary>
		/// Save configuration
		/// </summary>
		/// <param name="config">Configuration to save</param>
		public override void save(AddinConfiguration config)
		{
			save(config.main, m_storage);
		}

		/// <summary>
		/// Clear configuration
		/// </summary>
		/// <param name="config">Configuration to clear</param>
		public override void clear(AddinConfiguration config)
		{
			clear(config.main, m_storage);
		}

		/// <summary>
		/// Load variables from global storage into the configuration
		/// </summary>
		/// <param name="config">Configuration to load variables from global storage to</param>
		public override void load(AddinConfiguration config)
		{
			// A null store makes loading a no-op, leaving the configuration as it was.
			if (m_storage == null)
				return;

			// VariableNames is expected as an object array of strings; each name is parsed back
			// into a VariablePath.
			object[] variablesInSettings = m_storage.VariableNames as object[];

			VariablePath path;
			string val;

			foreach (string fullVarName in variablesInSettings)
			{
				path = new VariablePath(fullVarName);
				val = m_storage[fullVarName] as string;
				config.addVariable(path, val);
			}
		}

		/// <summary>
		/// Clear configuration storage
		/// </summary>
		/// <param name="group">A configuration group to clear variables from.</param>
		public override void clear(Group group)
		{
			clear(group, m_storage);
		}

		/// <summary>
		/// Writes each flattened variable and marks it persistent; unchanged values that already
		/// persist are skipped, so the globals are not needlessly touched.
		/// </summary>
		public static void save(Group g, Globals varStorage)
		{
			System.Collections.Specialized.ListDictionary data = new System.Collections.Specialized.ListDictionary();
			Group.getVarsFromGroup(g, data);
			string name, val;
			foreach (System.Collections.DictionaryEntry entry in data)
			{
				name = entry.Key as string;
				val = entry.Value as string;

				// An existing value is compared before writing, so only real changes or
				// non-persisting entries are rewritten.
				if (varStorage.get_VariableExists(name))
				{
					string oldVal = varStorage[name] as string;
					string newVal = val;

					if (!oldVal.Equals(newVal) ||
						!varStorage.get_VariablePersists(name))
					{// Worth updating
						varStorage[name] = newVal;
						// Persistence must be set after the value, because the variable only
						// exists once a value has been assigned.
						varStorage.set_VariablePersists(name, true);
					}
				}
				else
				{ // Doesn't exists -> add it
					varStorage[name] = val;
					varStorage.set_VariablePersists(name, true);
				}
			}
		}

		/// <summary>
		/// Entries are not deleted from the globals; they stop persisting, so they are dropped when
		/// the globals are next saved.
		/// </summary>
		public static void clear(Group g, Globals varStorage)
		{
			System.Collections.Specialized.ListDictionary data = new System.Collections.Specialized.ListDictionary();
			Group.getVarsFromGroup(g, data);
			string name;
			foreach (System.Collections.DictionaryEntry entry in data)
			{
				name = entry.Key as string;
				if (varStorage.get_VariableExists(name))
				{
					varStorage.set_VariablePersists(name, false);
				}
			}

			// The in-memory group is cleared last, after its names have been used to find the
			// stored variables.
			g.clear();
		}

		private Globals m_storage; // What storage to work with.
	}
}
