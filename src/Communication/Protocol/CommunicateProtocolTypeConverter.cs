/*
 * Lets property grids and designer serialization handle protocol objects: strings and protocol
 * instances are converted both ways through AbstractProtocolBase, and the drop-down choices come
 * from a process-wide registry of protocol classes. The registry is a singleton that fills a
 * locked linked list of Types when it is first created. It scans the assembly that defines
 * AbstractProtocolBase, and the entry assembly if that is a different one, for public, concrete
 * subclasses. More types can be added or removed later. Every read and write of the list is
 * serialized by locking on the list itself.
 */
using System;
using Zenteto.CommonModelLibrary.Utils;
using System.ComponentModel;
using System.Globalization;


namespace Zenteto.CommonModelLibrary.Communication.Protocol
{
	public class CommunicateProtocolTypeConverter : TypeConverter
	{
		/// <summary>
		/// The standard values are the registered protocol Type objects, not protocol instances,
		/// copied from the registry at the moment the list is requested.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(
				CommunicateProtocolTypeConverterManager.Instance().Dump());
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Reporting InstanceDescriptor lets designer code serialization rebuild a protocol as
			// a constructor call; string conversion is left to the base class's own support.
			return destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)
				|| base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string str;
			object value2 = null;
			// Only non-empty strings are handed to AbstractProtocolBase.ConvertTypeFromString;
			// null, empty and non-string input, and strings it returns null for, fall through to
			// the base converter, which throws NotSupportedException for anything it cannot
			// handle.
			str = value as string;
			if (!string.IsNullOrEmpty(str))
			{
				value2 = AbstractProtocolBase.ConvertTypeFromString(str);
			}
			return value2 ?? base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			AbstractProtocolBase pb = null;
			object value2 = null;

			pb = value as AbstractProtocolBase;
			if(pb != null)
            {
				if (destinationType == typeof(string))
				{
					value2 = pb.ConvertTypeToString();
				}
				else if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				{
					// The descriptor targets the concrete type's constructor that takes a single
					// AbstractProtocolBase, passing the object itself, so the rebuilt protocol is
					// a copy made through that constructor.
					value2 = new System.ComponentModel.Design.Serialization.InstanceDescriptor(
						pb.GetType().GetConstructor(new Type[] { typeof(AbstractProtocolBase)} ),
						new object[] { pb } );
				}
			}
			return value2 ?? base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
			// Sub-properties are the runtime object's own, so an expanded grid shows the members
			// of the concrete protocol class.
			return System.ComponentModel.TypeDescriptor.GetProperties(value, attributes);
        }

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}

	/// <summary>
	/// The list keeps insertion order, so lookups and dumps return types in the order they were
	/// registered.
	/// </summary>
	public sealed class CommunicateProtocolTypeConverterManager : SingletonUtils<CommunicateProtocolTypeConverterManager>
	{
		/// <summary>
		/// The list is also the lock object for all access below.
		/// </summary>
		readonly System.Collections.Generic.LinkedList<Type> mCacheList;

		private CommunicateProtocolTypeConverterManager()
			: base()
		{
			mCacheList = new System.Collections.Generic.LinkedList<Type>();
			initClazz();
		}

		public Type GetByName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			System.Threading.Monitor.Enter(mCacheList);
			try
			{
				for (var item = mCacheList.First; item != null; item = item.Next)
				{
					// Matching ignores case and returns the first hit in insertion order;
					// GetByName compares the short Name, so two classes with the same name in
					// different namespaces resolve to the earlier one.
					if (string.Compare(item.Value.Name, name, true) == 0)
					{
						return item.Value;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(mCacheList);
			}
			return null;
		}

		public Type GetByFullName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			System.Threading.Monitor.Enter(mCacheList);
			try
			{
				for (var item = mCacheList.First; item != null; item = item.Next)
				{
					if (string.Compare(item.Value.FullName, name, true) == 0)
					{
						return item.Value;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(mCacheList);
			}
			return null;
		}

		public System.Collections.Generic.List<AbstractProtocolBase> DumpObject()
		{
			System.Collections.Generic.List<AbstractProtocolBase> list = new System.Collections.Generic.List<AbstractProtocolBase>();
			System.Threading.Monitor.Enter(mCacheList);
			try
			{
				for (var item = mCacheList.First; item != null; item = item.Next)
				{
					// A fresh instance of each registered type is built through its parameterless
					// constructor while the lock is held; one type that cannot be built makes the
					// whole call throw.
					var p = System.Activator.CreateInstance(item.Value);
					if (p != null)
					{
						list.Add((AbstractProtocolBase)p);
					}
					else
                    {
						throw new ArgumentNullException("CreateInstance for '" + item.Value.FullName + "' failed.");
                    }
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(mCacheList);
			}
			return list;
		}

		public Type[] Dump()
		{
			System.Collections.Generic.List<Type> list = new System.Collections.Generic.List<Type>();
			System.Threading.Monitor.Enter(mCacheList);
			try
			{
				for (var item = mCacheList.First; item != null; item = item.Next)
				{
					list.Add(item.Value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(mCacheList);
			}
			return list.ToArray();
		}

		public void AddProtocolInfo(AbstractProtocolBase value)
		{
			this.RegisterType(value.GetType());
		}

		public void RegisterType(Type value)
		{
			System.Threading.Monitor.Enter(mCacheList);
			try
			{
				string name = value.FullName;
				// Duplicates are found by case-insensitive FullName, so registering the same type
				// twice, or a type whose full name differs only in case, leaves the list
				// unchanged.
				for (var item = mCacheList.Last; item != null; item = item.Previous)
				{
					if (string.Compare(item.Value.FullName, name, true) == 0)
					{
						return;
					}
				}
				mCacheList.AddLast(value);
			}
			finally
			{
				System.Threading.Monitor.Exit(mCacheList);
			}
		}

		public void CheckAndRegisterType(Type value)
		{
			// Applies the same filter as the assembly scan before registering, so interfaces,
			// abstract classes, non-public classes and types outside the AbstractProtocolBase
			// hierarchy are ignored.
			if (!value.IsPublic || value.IsAbstract || value.IsInterface)
			{
				return;
			}
			if (!typeof(AbstractProtocolBase).IsAssignableFrom(value))
			{
				return;
			}
			this.RegisterType(value);
		}

		public void RemoveObject(Type value)
		{
			System.Threading.Monitor.Enter(mCacheList);
			string name = value.FullName;
			// Searches from the end and removes only the first match found, so at most one entry
			// goes per call.
			for (var item = mCacheList.Last; item != null; item = item.Previous)
				{
					if (string.Compare(item.Value.FullName, name, true) == 0)
					{
						mCacheList.Remove(item);
						break;
					}
				}
			System.Threading.Monitor.Exit(mCacheList);
		}
		private void initClazz()
		{
			var a1 = System.Reflection.Assembly.GetAssembly(typeof(AbstractProtocolBase));
			if(a1 != null)
            {
				a1.GetTypes();
				InitAssemblyClazz(a1);
			}

			var ca = System.Reflection.Assembly.GetEntryAssembly();
			// When the entry assembly is the library itself it is not scanned a second time; a
			// null entry assembly is passed on and ignored by InitAssemblyClazz.
			if (!Equals(ca, a1))
            {
				InitAssemblyClazz(ca);
			}
		}

		public void InitAssemblyClazz(System.Reflection.Assembly assembly)
		{
			if (assembly == null)
			{
				return;
			}
			InitAssemblyClazz(assembly.GetTypes());
		}

        public void InitAssemblyClazz(Type[] types)
        {
            if (types == null || types.Length == 0)
            {
                return;
            }
            Type root_type = typeof(AbstractProtocolBase);
            Array.ForEach(types, (s) =>
            {
                if (!s.IsPublic || s.IsAbstract || s.IsInterface)
                {
                    return;
                }
                if (!root_type.IsAssignableFrom(s))
                {
                    return;
                }
                System.Threading.Monitor.Enter(mCacheList);
                // Types found by scanning are de-duplicated by Type equality, not by the
                // case-insensitive name check RegisterType uses, and the lock is taken per type
                // rather than for the whole array.
                if (!mCacheList.Contains(s))
                {
                    mCacheList.AddLast(s);
                }
                System.Threading.Monitor.Exit(mCacheList);
            });
        }
	}
}
