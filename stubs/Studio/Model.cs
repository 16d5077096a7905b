// Stand-in for the IDE (Visual Studio's automation model host): the dispatcher that serves plain
// model classes as the automation interfaces the add-in calls.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Studio
{
	/// <summary>
	/// A plain object of the IDE model. Its public members named as the interface members it declares
	/// serve those members; lower-camel members are the host's own.
	/// </summary>
	public abstract class Model
	{
		private Type[] m_interfaces;
		private ModelProxy m_proxy = null;
		private Hashtable m_bag = new Hashtable();

		protected Model(params Type[] interfaces)
		{
			m_interfaces = interfaces;
		}

		/// <summary>
		/// The interfaces this object is served as; the first one types its proxy.
		/// </summary>
		public Type[] interfaces
		{
			get { return m_interfaces; }
		}

		/// <summary>
		/// Values of properties the model has no member for.
		/// </summary>
		public Hashtable bag
		{
			get { return m_bag; }
		}

		/// <summary>
		/// The single proxy the add-in sees for this object.
		/// </summary>
		public object proxy
		{
			get
			{
				if (m_proxy == null)
					m_proxy = new ModelProxy(this);
				return m_proxy.GetTransparentProxy();
			}
		}

		/// <summary>
		/// A model object as the add-in sees it; other values pass as they are.
		/// </summary>
		public static object wrap(object o)
		{
			if (o is Model)
				return ((Model)o).proxy;
			if (o is object[])
			{
				object[] a = (object[])o;
				object[] r = new object[a.Length];
				for (int i = 0; i < a.Length; i++)
					r[i] = wrap(a[i]);
				return r;
			}
			if (o is IEnumerator && !(o is WrappingEnumerator))
				return new WrappingEnumerator((IEnumerator)o);
			return o;
		}

		/// <summary>
		/// The model object behind a proxy the add-in hands back; other values pass as they are.
		/// </summary>
		public static object unwrap(object o)
		{
			if (o != null && RemotingServices.IsTransparentProxy(o))
			{
				ModelProxy p = RemotingServices.GetRealProxy(o) as ModelProxy;
				if (p != null)
					return p.model;
			}
			return o;
		}

		private class WrappingEnumerator : IEnumerator
		{
			private IEnumerator m_inner;
			public WrappingEnumerator(IEnumerator inner) { m_inner = inner; }
			public object Current { get { return wrap(m_inner.Current); } }
			public bool MoveNext() { return m_inner.MoveNext(); }
			public void Reset() { m_inner.Reset(); }
		}
	}

	/// <summary>
	/// Serves a model object as its interfaces: a call of member X goes to the model's public member X;
	/// a property the model lacks lives in the model's bag; anything else throws NotImplementedException.
	/// </summary>
	public class ModelProxy : RealProxy, IRemotingTypeInfo
	{
		private Model m_model;
		private string m_typeName;

		public ModelProxy(Model model) : base(model.interfaces[0])
		{
			m_model = model;
			m_typeName = model.interfaces[0].FullName;
		}

		public Model model
		{
			get { return m_model; }
		}

		#region IRemotingTypeInfo
		public string TypeName
		{
			get { return m_typeName; }
			set { m_typeName = value; }
		}

		public bool CanCastTo(Type fromType, object o)
		{
			foreach (Type t in m_model.interfaces)
				if (fromType.IsAssignableFrom(t))
					return true;
			return fromType == typeof(object);
		}
		#endregion

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage) msg;
			MethodInfo method = (MethodInfo) call.MethodBase;
			object[] args = call.Args;
			object[] inArgs = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
				inArgs[i] = args[i] is Missing ? null : Model.unwrap(args[i]);
			try
			{
				object ret;
				if (method.DeclaringType == typeof(object))
					ret = invokeObject(method, inArgs);
				else
					ret = dispatch(method, inArgs);
				for (int i = 0; i < args.Length; i++)
					args[i] = Model.wrap(inArgs[i]);
				return new ReturnMessage(Model.wrap(ret), args, args.Length, call.LogicalCallContext, call);
			}
			catch (TargetInvocationException e)
			{
				return new ReturnMessage(e.InnerException, call);
			}
			catch (Exception e)
			{
				return new ReturnMessage(e, call);
			}
		}

		private object invokeObject(MethodInfo method, object[] args)
		{
			switch (method.Name)
			{
				case "Equals": return m_model == args[0];
				case "GetHashCode": return m_model.GetHashCode();
				case "ToString": return m_model.ToString();
				case "GetType": return m_model.interfaces[0];
			}
			return method.Invoke(m_model, args);
		}

		private object dispatch(MethodInfo method, object[] args)
		{
			string name = method.Name;
			MethodInfo target = find(name, args);
			if (target == null && name == "get_Item")
				target = find("Item", args);
			if (target == null && name == "Item")
				target = find("get_Item", args);
			if (target != null)
				return target.Invoke(m_model, args);

			// a property the model lacks: the bag
			if (name.StartsWith("get_") && args.Length == 0)
			{
				string key = name.Substring(4);
				if (m_model.bag.ContainsKey(key))
					return convert(m_model.bag[key], method.ReturnType);
				return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ?
					Activator.CreateInstance(method.ReturnType) : null;
			}
			if (name.StartsWith("set_") && args.Length == 1)
			{
				m_model.bag[name.Substring(4)] = args[0];
				return null;
			}
			throw new NotImplementedException(method.DeclaringType.FullName + "." + name);
		}

		/// <summary>
		/// A bag value read from a file (text) as the type the interface gives.
		/// </summary>
		public static object convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			string s = value.ToString();
			if (type.IsEnum)
			{
				int n;
				return int.TryParse(s, out n) ? Enum.ToObject(type, n) : Enum.Parse(type, s);
			}
			if (type == typeof(bool))
				return s.ToUpper() == "TRUE" || s == "1";
			if (type == typeof(string))
				return s;
			return Convert.ChangeType(value, type);
		}

		// the model's public method of that name whose parameters take the arguments
		private MethodInfo find(string name, object[] args)
		{
			foreach (MethodInfo m in m_model.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (m.Name != name)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length)
					continue;
				bool fits = true;
				for (int i = 0; i < ps.Length && fits; i++)
				{
					Type t = ps[i].ParameterType;
					if (t.IsByRef)
						t = t.GetElementType();
					fits = args[i] == null ? !t.IsValueType : t.IsInstanceOfType(args[i]);
				}
				if (fits)
					return m;
			}
			return null;
		}
	}

	/// <summary>
	/// A collection the IDE indexes from 1 or by name.
	/// </summary>
	public class ListModel : Model
	{
		private ArrayList m_items = new ArrayList();

		public ListModel(params Type[] interfaces) : base(interfaces) {}

		public ArrayList items
		{
			get { return m_items; }
		}

		public int Count
		{
			get { return m_items.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return ((ArrayList) m_items.Clone()).GetEnumerator();
		}

		/// <summary>
		/// By 1-based position or by name; throws for a missing one as the IDE does.
		/// </summary>
		public virtual object Item(object index)
		{
			if (index is int || index is short)
				return m_items[Convert.ToInt32(index) - 1];
			foreach (object o in m_items)
				if (nameOf(o) == index as string)
					return o;
			throw new ArgumentException("The parameter is incorrect: " + index);
		}

		protected virtual string nameOf(object item)
		{
			PropertyInfo p = item.GetType().GetProperty("Name");
			return p == null ? null : p.GetValue(item, null) as string;
		}
	}
}
