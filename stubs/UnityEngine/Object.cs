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

	// a transform here has no parent, so its world values are its local ones
	public class Transform : Component
	{
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Vector3 lossyScale { get { return localScale; } }
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
	}

	// Awake, Start, Update, OnGUI, OnDestroy and OnApplicationPause are found by name, private or public, as the engine does
	public class MonoBehaviour : Component
	{
		internal bool _started;
		internal Action _awake, _start, _update, _onGUI, _onDestroy;
		internal Action<bool> _onApplicationPause;

		internal void Bind()
		{
			_awake = Find<Action>("Awake");
			_start = Find<Action>("Start");
			_update = Find<Action>("Update");
			_onGUI = Find<Action>("OnGUI");
			_onDestroy = Find<Action>("OnDestroy");
			_onApplicationPause = Find<Action<bool>>("OnApplicationPause", typeof(bool));
		}

		T Find<T>(string methodName, params Type[] parameters) where T : Delegate
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
				if (m != null) return (T)Delegate.CreateDelegate(typeof(T), this, m);
			}
			return null;
		}
	}

	// Host-facing: runs one engine frame per RunFrame call.
	public static class PlayerLoop
	{
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> _toDestroy = new List<Object>();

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
			// the engine logs what a behaviour throws and carries on
			catch (Exception e) { Debug.LogError(e); }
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

		// Host-facing: the app goes to the background (true) or comes back (false).
		public static void ApplicationPause(bool pauseStatus)
		{
			foreach (MonoBehaviour b in _behaviours.ToArray())
			{
				if (Live(b) && b._started && b._onApplicationPause != null)
					Call(b, () => b._onApplicationPause(pauseStatus));
			}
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
