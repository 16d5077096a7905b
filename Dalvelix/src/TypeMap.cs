using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalvelix
{
	/// <summary>
	/// Holds at most one object per runtime type, keyed by the full type name string.
	/// </summary>
	public class TypeMap
	{
		// Исключение: попытка добавить в контейнер два объекта одина типа
		public class DoubledType : Exception
		{
			public DoubledType(Type t) { }
		};
		
		public SortedList m_objects = new SortedList();

		// Добавить объект
		public void add(object obj)
		{
			Type t = obj.GetType();

			// Keys come from the exact runtime type, so an object of a derived type never matches
			// a lookup by its base type.
			if (m_objects.ContainsKey(t.ToString()))
				throw new DoubledType(t);

			m_objects[t.ToString()] = obj;
		}

		// Объект заданного типа
		public object this[Type t]
		{
			get
			{
				if (m_objects.ContainsKey(t.ToString()))
					return m_objects[t.ToString()];
				return null;
			}
		}

		// Присутствует ли объект указанного типа
		public bool has(Type t)
		{
			return m_objects.ContainsKey(t.ToString());
		}

		// Удалить объект указанного типа
		public void remove(Type t)
		{
			if (m_objects.ContainsKey(t.ToString()))
				m_objects.Remove(t.ToString());
		}

		// Добавить, заменив существующий объект такого же типа
		public void put(object obj)
		{
			// Unlike add, put never throws DoubledType; an existing object of the same type is
			// silently replaced.
			if (has(obj.GetType()))
				remove(obj.GetType());
			add(obj);
		}
	}
}
