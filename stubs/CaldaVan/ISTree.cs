// Stand-in for the host program's CaldaVan.ISTree: the project tree with its nodes, ids, stored
// properties and clones, holding only the members the driver calls or overrides.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using CaldaVan.ISMessaging;
using CaldaVan.UIFramework;

namespace CaldaVan.ISTree
{
	#region enums
	public enum GenProtoNodeType
	{
		GenProtoNodeType_Device,
		GenProtoNodeType_AlarmStatus,
		Preset
	}

	public enum PlaceholderType
	{
		Cameras
	}

	public enum ActionType
	{
		None
	}
	#endregion

	/// <summary>
	/// Marks a property that is not written when a node is saved or cloned.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DoNotSerializeAttribute : Attribute
	{
	}

	public class PropertyError
	{
	}

	/// <summary>
	/// Child list of a node: nodes put in with AddRange get the owner as their parent.
	/// </summary>
	public class ISObjectList : List<ISObject>
	{
		private readonly ISObject _owner;

		public ISObjectList(ISObject owner)
		{
			_owner = owner;
		}

		public new void AddRange(IEnumerable<ISObject> nodes)
		{
			List<ISObject> moved = new List<ISObject>(nodes);
			foreach (ISObject node in moved)
				node.Parent = _owner;
			base.AddRange(moved);
		}
	}

	public class ISObject : IEnumerable<ISObject>
	{
		#region member data
		internal Dictionary<string, object> _properties = new Dictionary<string, object>();
		#endregion

		#region constructors
		public ISObject()
		{
			Children = new ISObjectList(this);
			References = new List<ISObject>();
		}
		#endregion

		#region properties
		public string Name { get; set; }
		/// <summary>
		/// 0 until the project takes the node in.
		/// </summary>
		public int ID { get; set; }
		[DoNotSerialize]
		public ISObject Parent { get; set; }
		public ISObjectList Children { get; private set; }
		public int Count { get { return Children.Count; } }
		/// <summary>
		/// The nodes this one refers to, as an action refers to the camera it moves.
		/// </summary>
		public List<ISObject> References { get; private set; }
		public ISProject Project { get { return this as ISProject ?? FindParent<ISProject>(); } }
		#endregion

		#region methods
		public void Add(ISObject child)
		{
			child.Parent = this;
			Children.Add(child);
		}
		public bool Remove(ISObject child)
		{
			return Children.Remove(child);
		}
		public bool Contains(ISObject child)
		{
			return Children.Contains(child);
		}
		/// <summary>
		/// The nearest node of that type up the parents, or null.
		/// </summary>
		protected T FindParent<T>() where T : ISObject
		{
			ISObject node = Parent;
			while (node != null && !(node is T))
				node = node.Parent;
			return node as T;
		}
		public bool HasParent(ISObject node, bool directOnly)
		{
			for (ISObject parent = Parent; parent != null; parent = directOnly ? null : parent.Parent)
			{
				if (parent == node)
					return true;
			}
			return false;
		}

		public string GetPropertyValue(string name, string defaultValue)
		{
			return StoredValue(name, defaultValue);
		}
		public bool GetPropertyValue(string name, bool defaultValue)
		{
			return StoredValue(name, defaultValue);
		}
		public int GetPropertyValue(string name, int defaultValue)
		{
			return StoredValue(name, defaultValue);
		}
		private T StoredValue<T>(string name, T defaultValue)
		{
			object value;
			return _properties.TryGetValue(name, out value) ? (T)value : defaultValue;
		}
		public void SetPropertyValue(string name, string value)
		{
			_properties[name] = value;
		}
		public void SetPropertyValue(string name, bool value)
		{
			_properties[name] = value;
		}
		public void SetPropertyValue(string name, int value)
		{
			_properties[name] = value;
		}

		public virtual ISObject CreateChild()
		{
			return null;
		}
		//called during node load
		public virtual List<ISObject> UpgradeNecessaryCheck()
		{
			return null;
		}
		public virtual List<PropertyError> Validate()
		{
			return null;
		}

		public IEnumerator<ISObject> GetEnumerator()
		{
			return Children.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return Children.GetEnumerator();
		}
		#endregion
	}

	public class ISPlaceholder : ISObject
	{
		public ISPlaceholder(string name, PlaceholderType placeholderType, Type childType)
		{
			Name = name;
			PlaceholderType = placeholderType;
			ChildType = childType;
		}

		public PlaceholderType PlaceholderType { get; private set; }
		public Type ChildType { get; private set; }
	}

	public class ISIOPoint : ISObject
	{
	}

	public class ISGenProtoNode : ISIOPoint
	{
		public string Address { get; set; }
		public GenProtoNodeType NodeType { get; set; }
		public string GenProtoImageKey { get { return "ISGenProtoNode_" + NodeType; } }

		/// <summary>
		/// The child with this address, or null.
		/// </summary>
		public ISGenProtoNode FindNodeByAddress(string address)
		{
			foreach (ISObject child in Children)
			{
				ISGenProtoNode node = child as ISGenProtoNode;
				if (node != null && node.Address == address)
					return node;
			}
			return null;
		}
	}

	public class ISGenProtoCamera : ISGenProtoNode
	{
		public string DriverClass { get; set; }
		public bool PTZEnabled { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		[DoNotSerialize]
		public virtual bool DisableUsernamePassword { get { return false; } }
		/// <summary>
		/// The recorder this camera stands under, found up the parents.
		/// </summary>
		[DoNotSerialize]
		public ISRTU RTUParent { get { return FindParent<ISRTU>(); } }

		public virtual UIRuleType GetComboValues(PropertyInfo property, UIStringTable stringTable, out List<ComboItem> values)
		{
			values = new List<ComboItem>();
			return UIRuleType.Enable;
		}
	}

	public abstract class ISDriver : ISObject
	{
		protected ISDriver()
		{
			IsEnabled = true;
		}

		public bool IsEnabled { get; set; }
		public abstract bool CanAdd { get; }
		public abstract List<string> CommDLLs { get; }
		public abstract LicenseInfoMessage.DriverClasses DriverClass { get; }
		public abstract bool IsOnline { get; set; }
		public abstract bool HasDriverServiceDriver { get; }
		public abstract bool HasMessages { get; }
		public abstract List<ISRTU> RTUList { get; set; }

		public abstract string GetCameraImplementationName();
		public abstract string GetDisplayName();
		/// <summary>
		/// Full name of the driver's recorder type, which the host makes to add a recorder.
		/// </summary>
		public abstract string GetRTUName();
		public virtual string GetDefault(string commType, string name)
		{
			return null;
		}
		public virtual bool IsValidAction(ActionType actionType)
		{
			return false;
		}
	}

	public abstract class ISRTU : ISObject
	{
		/// <summary>
		/// The driver this recorder stands under, found up the parents.
		/// </summary>
		[DoNotSerialize]
		public ISDriver Driver { get { return FindParent<ISDriver>(); } }
		public string FirmwareVersion { get; set; }
		/// <summary>
		/// Full name of the quick configuration form, made with this recorder.
		/// </summary>
		public abstract string GetQuickConfigName { get; }
		public abstract List<string> Vendors { get; }

		public abstract ISRTU CreateRTU(string vendor, string device, ISProject project, ISDriver driver = null);
		public abstract List<string> GetDevices(string vendor);
		public abstract string PlaceholderImageKey(ISPlaceholder placeholder);
		public abstract string IOPointImageKey(ISIOPoint point);
	}

	public abstract class ISVideoRTU : ISRTU
	{
		public abstract int CameraCount { get; }
	}

	/// <summary>
	/// Root of the tree. It gives the nodes it takes in their ids.
	/// </summary>
	public class ISProject : ISObject
	{
		private int _lastID;

		public ISProject()
		{
			Name = "Project";
		}

		public void AddChild<T>(ISObject parent, T child) where T : ISObject
		{
			GiveIDs(child);
			parent.Add(child);
		}
		public void DeleteNode(ISObject node, bool recursive)
		{
			if (node.Parent != null)
				node.Parent.Remove(node);
		}
		public ISObject FindNodeByID(int id)
		{
			return Find(this, x => id != 0 && x.ID == id);
		}
		public List<ISObject> FindAllObjectsReferencing(ISObject target)
		{
			List<ISObject> results = new List<ISObject>();
			if (target != null)
				Find(this, x => { if (x.References.Contains(target)) results.Add(x); return false; });
			return results;
		}

		/// <summary>
		/// A copy that keeps the node's id and parent, with the properties that are saved; a deep
		/// copy has copies of the children too, a shallow one none.
		/// </summary>
		public ISObject Clone(ISObject node, bool deep)
		{
			ISObject clone = (ISObject)Activator.CreateInstance(node.GetType());
			foreach (PropertyInfo property in node.GetType().GetProperties())
			{
				if (property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 &&
					!property.IsDefined(typeof(DoNotSerializeAttribute), true))
					property.SetValue(clone, property.GetValue(node));
			}
			clone._properties = new Dictionary<string, object>(node._properties);
			clone.Parent = node.Parent;
			if (deep)
			{
				foreach (ISObject child in node.Children)
					clone.Add(Clone(child, true));
			}
			return clone;
		}

		private void GiveIDs(ISObject node)
		{
			if (node.ID == 0)
				node.ID = ++_lastID;
			foreach (ISObject child in node.Children)
				GiveIDs(child);
		}
		private static ISObject Find(ISObject node, Predicate<ISObject> match)
		{
			if (match(node))
				return node;
			foreach (ISObject child in node.Children)
			{
				ISObject found = Find(child, match);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
