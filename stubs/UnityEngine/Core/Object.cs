// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour
// (object tree, components, script life cycle, coroutines, Invoke, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
public class Object {
	internal bool destroyed;
	string _name = "";
	public virtual string name { get => _name; set => _name = value; }
	public override string ToString() => name + " (" + GetType().FullName + ")";
	public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
	// as Unity: a destroyed object equals null, two objects are equal only when they are the same one
	public static bool operator ==(Object a, Object b) => a is null || b is null ? !a && !b : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !this;
	public override int GetHashCode() => base.GetHashCode();
	internal Object CloneRaw() { var c = (Object)MemberwiseClone(); c.destroyed = false; return c; }

	public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original);
	public static void Destroy(Object obj, float t = 0) { if (obj) EngineHost.destroyQueue.Add((obj, Time.time + t)); }
	public static void DestroyObject(Object obj, float t = 0) => Destroy(obj, t);
	public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
	public static void DontDestroyOnLoad(Object target) { var g = target as GameObject ?? (target as Component)?.gameObject; if (g) g.transform.root.gameObject.ddol = true; }
	public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
	public static T[] FindObjectsOfType<T>() where T : Object =>
		EngineHost.all.Where(g => g && g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().Where(c => c).ToArray();
}

public sealed class GameObject : Object {
	internal readonly List<Component> comps = new List<Component>();
	internal bool active = true, ddol;
	/// <summary>
	/// The new object gets a RectTransform as its transform, where Unity's new GameObject gets a
	/// plain Transform.
	/// </summary>
	public GameObject(string name) { this.name = name; transform = new RectTransform { go = this }; comps.Add(transform); EngineHost.all.Add(this); }
	public Transform transform { get; }
	public SceneManagement.Scene scene => new SceneManagement.Scene { name = transform.root.gameObject.ddol ? "DontDestroyOnLoad" : EngineHost.activeScene };
	public bool activeSelf => active;
	public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
	public void SetActive(bool value) {
		if (value == active || destroyed) return;
		bool was = activeInHierarchy; active = value;
		if (activeInHierarchy != was) EngineHost.Propagate(this, !was);
	}
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type type) {
		if (typeof(Transform).IsAssignableFrom(type)) return transform;
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			foreach (var t in new[] { r.m_Type0, r.m_Type1 }) if (t != null && Find(t) == null) AddComponent(t);
		var c = (Component)Activator.CreateInstance(type, true);
		c.go = this; comps.Add(c);
		EngineHost.FillPlaceholders(c);
		if (c is MonoBehaviour m) { EngineHost.behaviours.Add(m); if (activeInHierarchy) EngineHost.Wake(m); }
		return c;
	}
	internal Component Find(Type t) => comps.FirstOrDefault(c => t.IsInstanceOfType(c));
	static bool AutoAdd(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
	/// <summary>
	/// A missing concrete component type is added and returned instead of null. The exceptions are
	/// a destroyed object and the types Component, Behaviour and MonoBehaviour themselves. Unity's
	/// GetComponent returns null when none is attached.
	/// </summary>
	public Component GetComponent(Type type) => Find(type) ?? (AutoAdd(type) && !destroyed ? AddComponent(type) : null);
	public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
	public Component[] GetComponents(Type type) => comps.Where(type.IsInstanceOfType).ToArray();
	public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go?.transform;
	public override string name { get => go?.name; set => go.name = value; }
	public Component GetComponent(Type type) => go.GetComponent(type);
	public T GetComponent<T>() => go.GetComponent<T>();
	public T[] GetComponents<T>() => go.GetComponents<T>();
}

public class Behaviour : Component {
	bool _enabled = true;
	public bool enabled {
		get => _enabled;
		set {
			if (value == _enabled) return; _enabled = value;
			if (this is MonoBehaviour m && m.awoken && !destroyed && go.activeInHierarchy) m.Send(value ? "OnEnable" : "OnDisable");
		}
	}
	public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started;
	static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
	internal MethodInfo Method(string n) {
		var key = (GetType(), n);
		if (!methods.TryGetValue(key, out var mi)) {
			for (var t = GetType(); mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == n);
			methods[key] = mi;
		}
		return mi;
	}
	internal void Send(string n, params object[] args) {
		var mi = Method(n); if (mi == null || destroyed || mi.GetParameters().Length != args.Length) return;
		try {
			var r = mi.Invoke(this, args);
			if (r is IEnumerator e) StartCoroutine(e);
		} catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
	}
	public Coroutine StartCoroutine(IEnumerator routine) {
		if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
		var c = new Coroutine { owner = this }; c.stack.Push(routine);
		EngineHost.coroutines.Add(c); c.Run(); return c;
	}
	public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
	public void StopAllCoroutines() { foreach (var c in EngineHost.coroutines.Where(c => c.owner == this).ToArray()) c.Stop(); }
	public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
	public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.invokes.Add(new EngineHost.Inv { m = this, name = methodName, at = Time.time + time, rate = repeatRate });
	public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.m == this);
	public void CancelInvoke(string methodName) => EngineHost.invokes.RemoveAll(i => i.m == this && i.name == methodName);
}
}
