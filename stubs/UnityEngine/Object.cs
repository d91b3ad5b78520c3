// Stand-in for the host engine's object model: UnityEngine.Object, GameObject, Component, Transform and
// MonoBehaviour, plus PlayerLoop, the host-facing frame runner that does the engine's part.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		internal bool _destroying;
		internal bool _destroyed;

		// ends the object at the end of the current frame (a GameObject takes its components with it)
		public static void Destroy(Object obj)
		{
			if (obj == null || obj._destroying) return;
			obj._destroying = true;
			PlayerLoop._toDestroy.Add(obj);
		}

		static bool IsNull(Object o) { return (object)o == null || o._destroyed; }

		// like the engine, a destroyed object compares equal to null
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();

		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			activeSelf = true;
			transform = new Transform();
			Attach(transform);
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			c.name = name;
			_components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			// a text mesh comes with the renderer that draws it
			if (c is TextMesh && GetComponent<Renderer>() == null) AddComponent<MeshRenderer>();
			if (c is MonoBehaviour) PlayerLoop.Add((MonoBehaviour)(object)c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (c is T && !c._destroyed) return (T)(object)c;
			}
			return default(T);
		}

		public void SetActive(bool value) { activeSelf = value; }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		Transform _parent;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { _parent = value; } }

		public Vector3 lossyScale
		{
			get
			{
				if (_parent == null) return localScale;
				Vector3 p = _parent.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 position
		{
			get
			{
				if (_parent == null) return localPosition;
				Vector3 s = _parent.lossyScale;
				return _parent.position + _parent.rotation * new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
			}
			set
			{
				if (_parent == null) { localPosition = value; return; }
				Vector3 s = _parent.lossyScale;
				Vector3 v = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
				localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}
	}

	// Awake, Start, Update, OnGUI and OnDestroy are found by name, private or public, as the engine does
	public class MonoBehaviour : Component
	{
		internal bool _started;
		internal Action _awake, _start, _update, _onGUI, _onDestroy;

		internal void Bind()
		{
			_awake = Find("Awake");
			_start = Find("Start");
			_update = Find("Update");
			_onGUI = Find("OnGUI");
			_onDestroy = Find("OnDestroy");
		}

		Action Find(string methodName)
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) return (Action)Delegate.CreateDelegate(typeof(Action), this, m);
			}
			return null;
		}
	}

	// Host-facing: runs one engine frame per RunFrame call.
	public static class PlayerLoop
	{
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> _toDestroy = new List<Object>();

		// the last exception a behaviour threw (the engine logs it and carries on)
		public static Exception lastException;

		internal static void Add(MonoBehaviour b)
		{
			b.Bind();
			_behaviours.Add(b);
			Call(b, b._awake);
		}

		static bool Live(MonoBehaviour b) { return !b._destroying && !b._destroyed && b.gameObject.activeSelf; }

		static void Call(MonoBehaviour b, Action method)
		{
			if (method == null) return;
			try { method(); }
			catch (Exception e)
			{
				lastException = e;
				Debug.LogError(e);
			}
		}

		public static void RunFrame()
		{
			RemoteSettings.RaiseUpdatedOnce();
			// behaviours added during this frame start on the next one
			MonoBehaviour[] frame = _behaviours.ToArray();
			foreach (MonoBehaviour b in frame)
			{
				if (Live(b) && !b._started)
				{
					b._started = true;
					Call(b, b._start);
				}
			}
			foreach (MonoBehaviour b in frame)
			{
				if (Live(b) && b._started) Call(b, b._update);
			}
			GUILayout.BeginFrame();
			foreach (MonoBehaviour b in frame)
			{
				if (Live(b) && b._started) Call(b, b._onGUI);
			}
			GUILayout.EndFrame();
			while (_toDestroy.Count > 0)
			{
				Object[] list = _toDestroy.ToArray();
				_toDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			Time.Advance();
		}

		static void DestroyNow(Object o)
		{
			if (o._destroyed) return;
			if (o is GameObject)
			{
				foreach (Component c in ((GameObject)o)._components.ToArray()) DestroyNow(c);
			}
			else if (o is Component)
			{
				MonoBehaviour b = o as MonoBehaviour;
				if (b != null)
				{
					Call(b, b._onDestroy);
					_behaviours.Remove(b);
				}
				((Component)o).gameObject._components.Remove((Component)o);
			}
			o._destroyed = true;
		}
	}
}
