/*
 * Models a tree of named groups, each holding string variables and child groups, both kept in
 * insertion order as name/value DictionaryEntry pairs in ArrayLists. Lookups are linear scans by
 * exact name, and the first match wins. A group's location is derived by walking parent links up
 * to the root. The copy constructors rebuild a whole subtree. getVarsFromGroup flattens a subtree
 * into one dictionary keyed by full variable path.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Dalvelix {
    public class Group {
        string m_name;

        /// <summary>
        /// Pairs of subgroup name and Group; addGroup does not check names for uniqueness.
        /// </summary>
        System.Collections.ArrayList m_subgroups = new ArrayList();
        /// <summary>
        /// Pairs of variable name and string value; the indexer setter keeps each name here at most
        /// once.
        /// </summary>
        System.Collections.ArrayList m_vars = new ArrayList();

        /// <summary>
        /// Null for a root group, which is where fullPath stops recursing.
        /// </summary>
        Group m_parent;

        public Group(Group rhs) : this(rhs, null) {
        }

        /// <summary>
        /// Deep copy: every subgroup of rhs is copied recursively with this new group as its
        /// parent, so the copy shares no Group objects or lists with rhs.
        /// </summary>
        public Group(Group rhs, Group parent) {
            m_parent = parent;
            m_name = rhs.m_name;
            copyGroups(rhs);
            copyVariables(rhs);
        }

        private void copyGroups(Group rhs) {
            foreach (DictionaryEntry d in rhs.m_subgroups) {
                Group g = d.Value as Group;
                addGroup(new Group(g, this));
            }
        }

        private void copyVariables(Group rhs) {
            foreach (DictionaryEntry d in rhs.m_vars) {
                string varname = d.Key as string;
                string val = d.Value as string;
                this[varname] = val;
            }
        }

        public Group(string name, Group p) {
            m_name = name;
            m_parent = p;
        }

        public void addGroup(Group g) {
            // Appends even if the name already exists; group() and exists() then only ever find
            // the earliest entry with that name.
            m_subgroups.Add(new DictionaryEntry(g.name, g));
        }

        public string name {
            get {
                return m_name;
            }
        }

        /// <summary>
        /// Get returns null for an unknown name; set overwrites an existing entry in place, so the
        /// variable keeps its position, and appends only for a new name.
        /// </summary>
        public string this[string varName] {
            get {
                foreach(DictionaryEntry d in m_vars) {
                    if (varName.Equals(d.Key)) {
                        return d.Value as string;
                    }

                }
                return null;
            }

            set {
                for(int i = 0; i < m_vars.Count; i++) {
                    DictionaryEntry d = (DictionaryEntry) m_vars[i];

                    if (varName.Equals(d.Key)) {
                        m_vars[i] = new DictionaryEntry(varName, value);
                        return;
                    }
                }

                m_vars.Add(new DictionaryEntry(varName, value));
            }
        }

        public Group group(string groupName) {
            foreach (DictionaryEntry d in m_subgroups) {
                if (groupName.Equals(d.Key)) {
                    return d.Value as Group;
                }
            }
            return null;
        }

        public bool exists(string groupName) {
            foreach (DictionaryEntry d in m_subgroups) {
                if (groupName.Equals(d.Key)) {
                    return true;
                }
            }
            return false;
        }


        public string[] groups {
            get {
                string[] names = new string[m_subgroups.Count];
                for (int i = 0; i < m_subgroups.Count; ++i) {
                    DictionaryEntry d = (DictionaryEntry)m_subgroups[i];
                    names[i] = d.Key as string;
                }
                return names;
            }
        }

        public Group parent {
            get {
                return m_parent;
            }
        }

        /// <summary>
        /// For root "a" with child "b", the child takes the path of "a" from its parent and appends
        /// "b", so the root's own name begins every path.
        /// </summary>
        public VariablePath fullPath {
            get {
                if (m_parent == null) {
                    return new VariablePath(m_name);
                } else {
                    VariablePath ret = m_parent.fullPath;
                    ret.append(m_name);
                    return ret;
                }
            }
        }

        public string[] vars {
            get {
                string[] names = new string[m_vars.Count];
                for (int i = 0; i < m_vars.Count; ++i) {
                    DictionaryEntry d = (DictionaryEntry)m_vars[i];
                    names[i] = d.Key as string;
                }

                return names;
            }
        }

        /// <summary>
        /// Child groups dropped here still keep this group as their parent.
        /// </summary>
        public void clear() {
            m_subgroups = new ArrayList();
            m_vars = new ArrayList();
        }

        /// <summary>
        /// Recurses depth-first, storing each variable under its group's path plus the variable
        /// name; a key already in list is overwritten. Each variable starts from a new VariablePath
        /// built from the group path's string, so one variable's name is not carried into the next
        /// key.
        /// </summary>
        public static void getVarsFromGroup(Group group, ListDictionary list) {
            VariablePath path = group.fullPath;
            string[] vars = group.vars;
            foreach (string v in vars) {
                VariablePath vfp = new VariablePath(path.ToString());
                vfp.append(v);
                list[vfp.ToString()] = group[v];
            }
            foreach (string g in group.groups) {
                getVarsFromGroup(group.group(g), list);
            }
        }
    }
}
