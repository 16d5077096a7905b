/*
 * Builds an in-memory catalogue of configuration variables from an XML document. The constructor
 * walks the element tree depth-first and records one VariableInfo per recognised element, keyed by
 * the path of element names from the root. Elements with no attributes, or with a groupName
 * attribute, become groups, and their child elements are walked in turn. Other elements become
 * plain, bool or enum variables, and their subtrees are not walked as variables. Callers list the
 * recorded paths through vars and look each one up with varInfo.
 */
using System;
using System.Xml;
using System.Collections;

namespace Dalvelix
{
    /// <summary>
    /// The constructor used decides the kind: a group has no default, and the string and enum
    /// constructors set neither the bool flag nor the group flag.
    /// </summary>
    public class VariableInfo
    {
        private string m_var_name;
        private string m_var_default;
        private string m_description;

        private bool m_is_bool = false;
        private bool m_is_group = false;
        private bool m_hidden = false;
        private ArrayList m_values = null;

        public VariableInfo(string varName, string defValue, string descr)
        {
            m_var_name = varName;
            m_var_default = defValue;
            m_description = descr;
        }
        
        public VariableInfo(string varName, bool defValue, string descr)
        {
            m_var_name = varName;
            // A bool default is kept as the text Yes or No, the same spelling traverse compares
            // against when it reads the value attribute.
            m_var_default = defValue == true? "Yes" : "No";
            m_description = descr;
            m_is_bool = true;
        }

        public VariableInfo(string varName, string defValue, ArrayList enumValues, string descr)
        {
            m_var_name = varName;
            m_var_default = defValue;
            m_values = enumValues;
            m_description = descr;
        }

        public VariableInfo(string varName, string descr)
        {
            m_var_name = varName;
            m_description = descr;
            m_is_group = true;
        }

        public string name
        {
            get
            {
                return m_var_name;
            }
        }

        public string defaultValue
        {
            get
            {
                return m_var_default;
            }
        }

        public string description
        {
            get
            {
                return m_description;
            }
        }

        public bool isBool
        {
            get
            {
                return m_is_bool;
            }
        }

        public bool isEnum
        {
            get
            {
                // An enum built with an empty list reports false here, so it behaves like a plain
                // string variable.
                return m_values != null && m_values.Count != 0;
            }
        }

        public bool isGroup
        {
            get
            {
                return m_is_group;
            }
        }

        public ArrayList enumValues
        {
            get
            {
                return m_values;
            }
        }   

		public bool hidden
        {
            get
            {
                return m_hidden;
            }
            set
            {
				m_hidden = value;
			}
        }
	}

	public class MetaInformation
    {
        private const string NAME_TAG          = "name";
        private const string DESCRIPTION_TAG   = "description";
        private const string GROUP_NAME_TAG    = "groupName";
        private const string VALUE_TAG         = "value";
        private const string TYPE_TAG          = "type";
        private const string HIDDEN_TAG        = "hidden";

		/// <summary>
		/// Holds DictionaryEntry pairs of path string and VariableInfo in the order they were met,
		/// parents before children; a repeated path is stored again rather than replaced.
		/// </summary>
		private System.Collections.ArrayList m_vars = new System.Collections.ArrayList();

        public MetaInformation(XmlDocument doc)
        {
            XmlElement rootElement = doc.DocumentElement;

            VariablePath varPath = new VariablePath();
            traverse(rootElement, varPath);
        }

        public VariableInfo varInfo(VariablePath varPath)
        {
            string key = varPath.ToString();
            // Linear scan comparing path strings; with duplicate paths the first recorded entry
            // wins, and an unknown path gives null.
            foreach(DictionaryEntry entry in m_vars)
            {
                if (key.Equals(entry.Key))
                {
                    return entry.Value as VariableInfo;
                }
            }

            return null;
		}

        public VariablePath[] vars
        {
            get
            {
                VariablePath[] result = new VariablePath[m_vars.Count];
                for(int i = 0; i < m_vars.Count; i++)
                {
                    DictionaryEntry entry = (DictionaryEntry)m_vars[i];
                    result[i] = new VariablePath(entry.Key as string);
                }
                return result;
            }
        }

        private void traverse(XmlElement el, VariablePath varPath)
        {
            string name = el.Name;
            // Copies the parent path before appending so sibling calls never share one path
            // object; the key always uses the element name, even when a name or groupName
            // attribute changes the displayed name.
            VariablePath path = new VariablePath(varPath.ToString());
            path.append(name);

            // Example: <settings groupName="General"> is a group named General, but <ui
            // description="x"> with no groupName is taken as an untyped variable, stored as a
            // plain string with an empty default.
            if (!el.HasAttributes || el.HasAttribute(GROUP_NAME_TAG)) 
            {
                // it's a variable group
                string descr = null;
                if (el.HasAttribute(DESCRIPTION_TAG)) 
                {
                    descr = el.GetAttribute(DESCRIPTION_TAG);
                }

                if (el.HasAttribute(GROUP_NAME_TAG)) 
                {
                    name = el.GetAttribute(GROUP_NAME_TAG);
                }

                VariableInfo var = new VariableInfo(name, descr);
				// Only groups read the hidden attribute; its presence alone sets the flag,
				// whatever its value.
				if (el.HasAttribute(HIDDEN_TAG)) 
                {
					var.hidden = true;
				}
                m_vars.Add(new DictionaryEntry(path.ToString(), var));
 
                foreach(XmlNode node in el.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        traverse(node as XmlElement, path);
                    }
                }
            }
            else 
            {
                // XmlElement.GetAttribute returns an empty string for a missing attribute, so an
                // absent value or description yields empty text rather than null.
                string defValue = el.GetAttribute(VALUE_TAG);
                string descr    = el.GetAttribute(DESCRIPTION_TAG);

                if (el.HasAttribute(NAME_TAG)) 
                {
                    name = el.GetAttribute(NAME_TAG);
                }

                if (!el.HasAttribute(TYPE_TAG)) 
                {
                    if (defValue != null && descr != null) 
                    {
                        VariableInfo var = new VariableInfo(name, defValue, descr);
                        m_vars.Add(new DictionaryEntry(path.ToString(), var));
                        return;
                    }
                }
                else 
                {
                    string strType = el.GetAttribute(TYPE_TAG);
                    
                    // Only the exact text Yes gives true; yes, true or an empty value all become a
                    // No default.
                    if (strType == "bool" && defValue != null && descr != null) 
                    {
                        bool defBool = false;
                        if (defValue == "Yes") 
                        {
                            defBool = true;
                        }
                        VariableInfo var = new VariableInfo(name, defBool, descr);
                        m_vars.Add(new DictionaryEntry(path.ToString(), var));
                    }
                    if (strType == "enum") 
                    {
                        // pass in children.
                        ArrayList children = new System.Collections.ArrayList();
                        // Allowed values are the child element names, e.g. <mode type="enum"
                        // value="fast"><fast/><slow/></mode> gives fast and slow; the default is
                        // not checked against them.
                        foreach(XmlNode node in el.ChildNodes)
                        {
                            if (node.NodeType == XmlNodeType.Element)
                            {
                                children.Add(node.Name);
                            }
                        }
                        // With no child elements the enum is dropped, and type values other than
                        // bool and enum leave no entry at all.
                        if (defValue != null && descr != null && children.Count != 0) 
                        {
                            VariableInfo var = new VariableInfo(name, defValue, children, descr);
                            m_vars.Add(new DictionaryEntry(path.ToString(), var));
                        }
                    }
                }
            }
        }
    }
}
