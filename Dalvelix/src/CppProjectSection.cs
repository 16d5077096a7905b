/*
 * Wraps the configuration group for a C++ project and gives typed access to its values, which are
 * read and written through the base Section indexer. Child groups named "directories" and
 * "debugging" get dedicated wrappers, and every other child group becomes a PlatformSection keyed
 * by its group name. CppProjectBuilder.setSettings reads directories, projectType,
 * projectTypeSuffix, useManagedExtensions and platform(name) from it.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio.VCProjectEngine;

namespace Dalvelix
{
	public class CppProjectSection: Section
	{
		public class DirectoriesSection: Section
		{
			private const string OUTPUT_DIR 		= "build_dir";
			private const string INTERMEDIATE_DIR 	= "intermediate_path";
			private const string REFERENCES 		= "references";


			public DirectoriesSection(Group g): base(g)
			{
			}

			public string outputDir
			{
				get { return this[OUTPUT_DIR]; }
				set { this[OUTPUT_DIR] = value; }
			}

			public string intermediateDir
			{
				get { return this[INTERMEDIATE_DIR]; }
				set { this[INTERMEDIATE_DIR] = value; }
			}

			public string[] references
			{
				get
				{
					// Splits the stored list on semicolons and trims each entry, so "a.dll; b.dll"
					// yields "a.dll" and "b.dll"; there is no setter.
					string re 			= this[REFERENCES];
					string[] refs 		= re.Split(';');
					for(int i=0; i < refs.Length; i++)
						refs[i] = refs[i].Trim();

					return refs;
				}
			}
		}

		public class DebuggingSection: Section
		{
			private const string COMMAND			= "command";
			private const string WORK_DIR 			= "work_dir";
			private const string CMD_LINE 			= "cmd_args";

			public DebuggingSection(Group g): base(g)
			{
			}

			public string command
			{
				get { return this[COMMAND]; }
				set { this[COMMAND] = value; }
			}

			public string work_dir
			{
				get { return this[WORK_DIR]; }
				set { this[WORK_DIR] = value; }
			}

			public string cmd_args
			{
				get { return this[CMD_LINE]; }
				set { this[CMD_LINE] = value; }
			}
		}

		private const string PROJECT_TYPE             		= "type";
		private const string USE_MANAGED_EXTS              	= "use_managed_extensions";
		private DirectoriesSection m_directories            = null;
		private DebuggingSection m_debugging 				= null;
		/// <summary>
		/// Platform sections keyed by name; SortedList keeps the keys ordered and throws on a
		/// duplicate key, both here and in add.
		/// </summary>
		private SortedList m_platforms 						= new SortedList();
		public CppProjectSection(Group g): base(g)
		{
			string[] groups = g.groups;
			foreach(string groupName in groups)
			{
				// The two reserved child names are matched exactly and case-sensitively; any other
				// name, whatever its case, is treated as a platform.
				if(!groupName.Equals("directories") && !groupName.Equals("debugging"))
				{
					m_platforms.Add(groupName, new PlatformSection(g.group(groupName)));
				}
			}
			m_directories    = new DirectoriesSection(g.group("directories"));
			m_debugging      = new DebuggingSection(g.group("debugging"));
		}

		public DirectoriesSection directories
		{
			get { return m_directories; }
		}

		/// <summary>
		/// Project type. Can be "dll", "lib", exe"
		/// </summary>
		public ConfigurationTypes projectType
		{
			get
			{
				string s = this[PROJECT_TYPE];
				// Only the exact lowercase strings map to a known type; anything else reads back
				// as typeUnknown.
				if(s.Equals("exe"))
					return ConfigurationTypes.typeApplication;
				else if(s.Equals("dll"))
					return ConfigurationTypes.typeDynamicLibrary;
				else if(s.Equals("lib"))
					return ConfigurationTypes.typeStaticLibrary;
				else
					return ConfigurationTypes.typeUnknown;
			}
			set
			{
				// Values other than the three known types are stored as an empty string, which the
				// getter maps back to typeUnknown.
				string s = "";
				if(value == ConfigurationTypes.typeApplication)
					s = "exe";
				if(value == ConfigurationTypes.typeDynamicLibrary)
					s = "dll";
				if(value == ConfigurationTypes.typeStaticLibrary)
					s = "lib";
				this[PROJECT_TYPE] = s;
			}
		}

		public string projectTypeSuffix
		{
			get
			{
                // Returns the raw stored string, which the builder uses as the output file
                // extension, for example "dll".
                return this[PROJECT_TYPE];
			}
		}

		public DebuggingSection debugging
		{
			get { return m_debugging; }
		}

		public PlatformSection platform(string platformName)
		{
			// The non-generic SortedList indexer returns null for an absent key, so an unknown
			// platform name yields null.
			return m_platforms[platformName] as PlatformSection;
		}

		public void add(PlatformSection pSection)
		{
            m_platforms.Add(pSection.name, pSection);
		}
        
		public bool exists(string pName)
		{
			return m_platforms.ContainsKey(pName);
		}

		public string[] platforms
		{
			get
			{
				// Copies the keys in the list's sorted order, so platforms come back sorted by
				// name rather than in file order.
				string[] keys = new string[m_platforms.Count];
				for(int i=0; i < m_platforms.Count; i++)
				{
					keys[i] = m_platforms.GetKey(i) as string;
				}
				return keys;
			}
		}

		public bool useManagedExtensions
		{
			get { return getBool(USE_MANAGED_EXTS); }
			set { setBool(USE_MANAGED_EXTS, value);    }
		}

	}
}
