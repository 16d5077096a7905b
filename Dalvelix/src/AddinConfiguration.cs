namespace Dalvelix {
	/// <summary>
	/// The configuration of the add-in as set by the user
	/// </summary>
	public class AddinConfiguration {
		private Group m_main_group=null; // the root group of the veriables
		private MetaInformation m_info=null; // meta-information about the variables
				
		/// Copy constructor.
		public AddinConfiguration(AddinConfiguration rhs) {
			// The meta-information is shared with the source while the group tree is copied.
			m_info = rhs.m_info;
			m_main_group = new Group(rhs.m_main_group);
		}
		
		/// Construct an AddinConfiguration
		public AddinConfiguration(string addinName) {
			m_main_group = new Group(addinName,null);
		}

		/// <summary>
		/// Construct an AddInConfiguration with all the available meta-information
		/// </summary>
		/// <param name="addinName">the name of the add in</param>
		/// <param name="metaInfo">meta-information about the variables</param>
		public AddinConfiguration(string addinName, MetaInformation metaInfo) 
			: this(addinName) {			
			// add in the variables
			m_info = metaInfo;
			foreach(VariablePath varPath in metaInfo.vars) {
				varPath.ToString();
				VariableInfo desc = m_info.varInfo(varPath);
				// Each path either becomes a variable set to its default value or an empty group,
				// so a fresh configuration mirrors the meta-information.
				if (!desc.isGroup) {
					addVariable(varPath,desc.defaultValue);
				} else {
					addGroup(varPath);
				}
			}	
		}
				
		/// assignment operator
		public void copyFrom(AddinConfiguration rhs) {
			m_info = rhs.m_info;
			m_main_group = new Group(rhs.main,null);
		}
				
		/// privileged read access to root group
		public Group main {
			get { return m_main_group; }
		}
		
		/// add variable 
		public void addVariable(VariablePath varPath, string varValue) {
			string varName = varPath.varName;
			if (varName==null) return;
			VariablePath parentPath = varPath.parent;
			if (parentPath==null) return;
			// The first path element must name the root group; paths for any other root are
			// silently ignored, as are paths with no variable name or no parent.
			if (parentPath[0]!=m_main_group.name) return;
			
			Group currentGroup = m_main_group;
			// Missing intermediate groups are created on the way down, so adding a deep variable
			// builds its whole chain of parents.
			for(int i=1;i<parentPath.size;i++) { // skip first
				string groupName = parentPath[i];
				if (!currentGroup.exists(groupName)) {
					currentGroup.addGroup(new Group(groupName,currentGroup));
				}
				currentGroup = currentGroup.group(groupName);			
			}	
			currentGroup[varName]=varValue;
		}
		
		/// add group
		public void addGroup(VariablePath groupPath) {
			Group currentGroup = m_main_group;
			// Unlike addVariable, the first element is not checked against the root name, so any
			// root prefix is accepted.
			for(int i=1;i<groupPath.size;i++) { // skip first
				string groupName = groupPath[i];
				if (!currentGroup.exists(groupName)) {
					currentGroup.addGroup(new Group(groupName,currentGroup));
				}
				currentGroup = currentGroup.group(groupName);			
			}	
		}
	
		/// get group
		public Group group(VariablePath groupPath) {
			Group currentGroup = m_main_group;
			for(int i=1;i<groupPath.size;i++) { // skip first
				string groupName = groupPath[i];
				// No existence check here, so an unknown path element yields whatever Group.group
				// returns for a missing name.
				currentGroup = currentGroup.group(groupName);			
			}	
			return currentGroup;
		}
		
		/// get the MetaInfo object
		public MetaInformation metaInfo {
			get { return m_info; }
		}
	}
}
