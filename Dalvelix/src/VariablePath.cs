using System;
using System.Collections;
using System.Text;

namespace Dalvelix
{
	// представляет составное имя переменной вида <component>.<component>.<name>, где
	// component-components - Frames/Scopes
	// name - имя переменной
	public class VariablePath
	{
		private ArrayList m_path = new ArrayList();

		// создать пустой путь, который потом можно модифицировать с помощью append
		public VariablePath() { }

		// Create from string. Example: TOP.MAIN.var1
		public VariablePath(string path)
		{
			// An empty string gives a path with no components, whereas "a..b" keeps an empty
			// middle component.
			if (path.Length != 0)
			{
				string[] path_components = path.Split(new char[] { '.' });
				foreach (string comp in path_components)
				{
					m_path.Add(comp);
				}
			}
		}

		// создать путь из списка имен
		private VariablePath(ArrayList p)
		{
			// The list is taken over as is, so the new path must not share it with another path
			// that will later change it.
			m_path = p;
		}

		// добавить имя к пути
		public void append(string s)
		{
			m_path.Add(s);
		}
	
		// представление в виде строки
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			bool afterFirst = false;
            foreach (string n in m_path)
			{
				if (afterFirst)
					sb.Append('.');
				else
					afterFirst = true;

				sb.Append(n);
			}
			return sb.ToString();
		}

		// Длина пути (количество компонент)
		public int size
		{
			get { return m_path.Count; }
		}

		// Компонента пути по индексу
		public string this[int index]
		{
			get { return m_path[index] as string; }
		}

		// родительский путь (то есть все кроме последнего компонента)
		public VariablePath parent
		{
			get
			{
				// A single-component path has no parent; it returns null rather than an empty
				// path.
				if (m_path.Count <= 1)
					return null;
				// For TOP.MAIN.var1 this gives TOP.MAIN; GetRange copies the items, so appending
				// to the parent leaves this path unchanged.
				return new VariablePath(m_path.GetRange(0, m_path.Count - 1));
			}
		}


		// Имя переменной
		public string varName
		{
			get
			{
				if (m_path.Count == 0)
					return null;
                return m_path[m_path.Count - 1] as string;
			}
		}
	}
}
