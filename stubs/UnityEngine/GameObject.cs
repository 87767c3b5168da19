// Stand-in for Unity's GameObject: components, Unity 3 activation (`active`, SetActiveRecursively),
// tags, layers, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isActive = true;
		internal bool keepOnLoad;
		internal bool inScene;
		/// <summary>
		/// tag is a plain field that takes any string here, and layer takes any int; Unity reports
		/// an error when a tag is not defined in the tag manager, and when a layer lies outside 0
		/// to 31.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public HideFlags hideFlags;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			var t = new Transform();
			t.gameObject = this;
			components.Add(t);
			inScene = register;
			Engine.Register(this);
		}

		public Transform transform
		{
			get
			{
				if (isDestroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
				return (Transform)components[0];
			}
		}
		public GameObject gameObject { get { return this; } }

		/// <summary>In the scene (not a prefab template) and not destroyed.</summary>
		internal bool IsLive { get { return !isDestroyed && ((Transform)components[0]).root.attachedTo.inScene; } }

		public bool active
		{
			get { return isActive; }
			set { SetActive(value); }
		}

		public bool activeSelf { get { return isActive; } }
		/// <summary>
		/// This stub gives only the object's own flag. In Unity, an object under an inactive parent
		/// is inactive in the hierarchy even while its own flag is set.
		/// </summary>
		public bool activeInHierarchy { get { return isActive; } }

		public void SetActive(bool value)
		{
			if (isActive == value) return;
			isActive = value;
			if (!IsLive) return;
			if (value) ActivateComponents();
			else DeactivateComponents();
		}

		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.SetActiveRecursively(state);
		}

		internal void ActivateTree()
		{
			if (activeSelf) ActivateComponents();
			foreach (Transform child in transform.children.ToArray())
				if (!child.gameObject.isDestroyed) child.gameObject.ActivateTree();
		}

		internal void ActivateComponents()
		{
			foreach (Component c in components.ToArray())
			{
				if (!activeSelf || isDestroyed) return;
				Engine.Activate(c);
			}
		}

		void DeactivateComponents()
		{
			foreach (Component c in components.ToArray())
			{
				Engine.StopCoroutines(c);
				if (c is Behaviour b && b.enabled && b.awoken) Engine.Call(c, "OnDisable");
			}
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && GetComponent(needed) == null) AddComponent(needed);
			Component c = (Component)Activator.CreateInstance(type, true);
			Cloner.FillSerializedDefaults(c);
			c.gameObject = this;
			components.Add(c);
			if (activeSelf && IsLive) Engine.Activate(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.isDestroyed); }

		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.isDestroyed).ToArray(); }

		public T[] GetComponents<T>() where T : Component { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }

		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		void Collect(Type type, bool includeInactive, List<Component> found)
		{
			// Here the children of an inactive object are still searched, so their active
			// components are returned. When includeInactive is false, Unity leaves out the whole
			// inactive branch.
			if (activeSelf || includeInactive) found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children)
				child.gameObject.Collect(type, includeInactive, found);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeSelf && Engine.Deliver(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool received = activeSelf && Engine.Deliver(this, methodName, parameter);
			foreach (Transform child in transform.children.ToArray())
				received |= child.gameObject.Broadcast(methodName, parameter);
			return received;
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.parent)
				received |= t.gameObject.activeSelf && Engine.Deliver(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			// A path names the object and its parents upward; only a leading '/' ties the first name to a root.
			string[] path = name.TrimStart('/').Split('/');
			return Engine.SceneObjects().FirstOrDefault(g => g.activeSelf && EndsWith(g.transform, path, name.StartsWith("/")));
		}

		static bool EndsWith(Transform t, string[] path, bool rooted)
		{
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != path[i]) return false;
			return !rooted || t == null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag gives null here, and an empty array in FindGameObjectsWithTag.
			// Unity throws a UnityException for a tag that is not defined.
			return Engine.SceneObjects().FirstOrDefault(g => g.activeSelf && g.tag == tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.SceneObjects().Where(g => g.activeSelf && g.tag == tag).ToArray();
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}
}
