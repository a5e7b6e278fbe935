// Stand-in for the Unity engine (UnityEngine): the player loop. EngineHost is the driver the host calls
// (frames, scene loading through the host's scene table, application pause/quit, pointer events).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine {
public static class EngineHost {
	internal sealed class Inv { public MonoBehaviour m; public string name; public float at, rate; }
	internal static readonly List<GameObject> all = new List<GameObject>();
	internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal static readonly List<Inv> invokes = new List<Inv>();
	internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
	internal static string pendingScene, activeScene = "";

	public static Func<string, bool> SceneBuilder;
	public static IEnumerable<GameObject> RootObjects => all.Where(g => !g.destroyed && g.transform.parent == null).ToList();

	public static void Tick(float deltaSeconds = 1f / 30) {
		Time.frameCount++; Time.deltaTime = deltaSeconds; Time.time += deltaSeconds;
		foreach (var m in behaviours.ToArray()) if (!m.started && m.awoken && !m.destroyed && m.isActiveAndEnabled) { m.started = true; m.Send("Start"); }
		Each("Update");
		foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready(false)) c.Run();
		foreach (var i in invokes.ToArray()) {
			if (i.at > Time.time || !invokes.Contains(i)) continue;
			if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
			if (i.m) i.m.Send(i.name); else invokes.Remove(i);
		}
		Each("LateUpdate");
		foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready(true)) c.Run();
		var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
		destroyQueue.RemoveAll(d => d.at <= Time.time);
		foreach (var d in due) DestroyNow(d.obj);
		if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadNow(s); }
		behaviours.RemoveAll(m => m.destroyed); all.RemoveAll(g => g.destroyed);
		Input.down.Clear();
	}
	// the behaviours started and enabled when the phase began (one enabled during it waits for the next frame)
	static void Each(string n) { foreach (var m in behaviours.Where(m => m.started && !m.destroyed && m.isActiveAndEnabled).ToArray()) if (!m.destroyed && m.isActiveAndEnabled) m.Send(n); }

	internal static void LoadNow(string name) {
		foreach (var g in RootObjects) if (!g.ddol) DestroyNow(g);
		activeScene = name;
		Debug.Log("LoadScene " + name);
		if (SceneBuilder == null || !SceneBuilder(name)) Debug.Log("Scene " + name + " has nothing to build");
	}

	public static void Reset() {
		for (int i = 0; i < 3; i++) foreach (var g in RootObjects) DestroyNow(g); // OnDestroy may remake a singleton
		foreach (var g in all) { g.destroyed = true; g.comps.ForEach(c => c.destroyed = true); }
		all.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
		pendingScene = null; activeScene = "";
		Time.time = Time.deltaTime = 0; Time.frameCount = 0;
		Input.Reset(); pointer = null; Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}
	public static void SendApplicationPause(bool paused) => SendAll("OnApplicationPause", paused);
	public static void SendApplicationQuit() => SendAll("OnApplicationQuit");
	static void SendAll(string n, params object[] args) { foreach (var m in behaviours.ToArray()) if (m.awoken && !m.destroyed) m.Send(n, args); }

	// input: a key is down for the next frame; pointer events go to the enabled behaviours of active objects that handle
	// them. A UI handler (its object has a Graphic and a sized rect) gets one only when the point is in its screen rect, and
	// of those only the topmost (last in tree order), as Unity's raycast picks one; other handlers (full-screen layers) get
	// every one. Down, up, click and the drag go where the press was, a drop where the pointer is.
	public static void KeyDown(KeyCode key) => Input.down.Add(key);
	static PointerEventData pointer;
	static bool dragging;
	public static void PointerDown(Vector2 screenPos) {
		pointer = new PointerEventData { position = screenPos, pressPosition = screenPos }; dragging = false;
		Input.pressed = true; Input.mousePosition = screenPos;
		Send<IPointerDownHandler>(pointer.pressPosition, h => h.OnPointerDown(pointer));
	}
	public static void PointerDrag(Vector2 screenPos) {
		if (pointer == null) return;
		pointer.delta = screenPos - pointer.position; pointer.position = screenPos; Input.mousePosition = screenPos;
		if (!dragging) { dragging = true; Send<IBeginDragHandler>(pointer.pressPosition, h => h.OnBeginDrag(pointer)); }
		Send<IDragHandler>(pointer.pressPosition, h => h.OnDrag(pointer));
	}
	public static void PointerUp(Vector2 screenPos) {
		if (pointer == null) PointerDown(screenPos);
		pointer.delta = screenPos - pointer.position; pointer.position = screenPos; Input.mousePosition = screenPos; Input.pressed = false;
		Send<IPointerUpHandler>(pointer.pressPosition, h => h.OnPointerUp(pointer));
		if (!dragging) Send<IPointerClickHandler>(pointer.pressPosition, h => h.OnPointerClick(pointer));
		else { Send<IDropHandler>(pointer.position, h => h.OnDrop(pointer)); Send<IEndDragHandler>(pointer.pressPosition, h => h.OnEndDrag(pointer)); }
		pointer = null;
	}
	static void Send<T>(Vector2 at, Action<T> call) {
		var hs = behaviours.Where(m => m is T && !m.destroyed && m.isActiveAndEnabled).ToList();
		var ui = hs.Where(m => m.go.Find(typeof(UI.Graphic)) != null && ((RectTransform)m.transform).sizeDelta.x > 0 && ((RectTransform)m.transform).sizeDelta.y > 0).ToList();
		var tree = RootObjects.SelectMany(g => Tree(g.transform)).ToList();
		// The hit test subtracts only the handler's world position and uses its unscaled rect, so
		// rotation, scale, anchors and the canvas are ignored. Unity's raycast tests the screen
		// point against the fully transformed rect.
		var top = ui.Where(m => ((RectTransform)m.transform).rect.Contains(at - (Vector2)m.transform.position)).OrderBy(m => tree.IndexOf(m.transform)).LastOrDefault();
		foreach (var m in hs)
			if (!ui.Contains(m) || m == top)
				try { call((T)(object)m); } catch (Exception e) { Debug.LogException(e); }
	}
	static IEnumerable<Transform> Tree(Transform t) => t.children.SelectMany(Tree).Prepend(t);

	// life cycle
	internal static void Wake(MonoBehaviour m) {
		m.awoken = true; m.Send("Awake");
		if (m.enabled && !m.destroyed && m.gameObject.activeInHierarchy) m.Send("OnEnable");
	}
	internal static void Propagate(GameObject g, bool on) {
		foreach (var c in g.comps.ToArray()) {
			if (!(c is MonoBehaviour m) || m.destroyed || g.activeInHierarchy != on) continue;
			if (on) { if (!m.awoken) Wake(m); else if (m.enabled) m.Send("OnEnable"); }
			else { if (m.awoken && m.enabled) m.Send("OnDisable"); m.StopAllCoroutines(); }
		}
		foreach (var ch in g.transform.children.ToArray()) if (ch.go.active) Propagate(ch.go, on);
	}
	internal static void DestroyNow(Object o) {
		if (!o) return;
		if (o is GameObject g) {
			bool was = g.activeInHierarchy; g.active = false;
			if (was) Propagate(g, false);
			Kill(g); g.transform.Attach(null);
		} else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
		else if (o is Component c) {
			if (c is MonoBehaviour m) { if (m.awoken && m.enabled && c.gameObject.activeInHierarchy) m.Send("OnDisable"); End(m); }
			c.gameObject.comps.Remove(c); c.destroyed = true;
		} else o.destroyed = true;
	}
	static void Kill(GameObject g) {
		foreach (var c in g.comps.ToArray()) { if (c is MonoBehaviour m) End(m); c.destroyed = true; }
		foreach (var ch in g.transform.children.ToArray()) Kill(ch.go);
		g.destroyed = true;
	}
	static void End(MonoBehaviour m) {
		if (m.awoken && !m.destroyed) m.Send("OnDestroy");
		m.destroyed = true; m.StopAllCoroutines(); m.CancelInvoke();
	}

	// scene stand-in: public/[SerializeField] fields left null get blank placeholders before Awake
	static readonly HashSet<Type> filling = new HashSet<Type>();
	static IEnumerable<FieldInfo> Fields(Type t, bool serialized) {
		for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!serialized || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))) yield return f;
	}
	internal static void FillPlaceholders(Component c) {
		var t = c.GetType();
		if (!filling.Add(t)) return;
		try {
			foreach (var f in Fields(t, true)) {
				var ft = f.FieldType;
				if (f.GetValue(c) != null) continue;
				// A null GameObject or Component field is filled with the child named after the
				// field, which Transform.Find creates if it is missing. A Component field gets
				// that child's component, which GetComponent adds on demand. Unity leaves such an
				// unassigned reference null.
				if (ft == typeof(GameObject)) f.SetValue(c, c.transform.Find(f.Name).gameObject);
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !filling.Contains(ft)) f.SetValue(c, c.transform.Find(f.Name).GetComponent(ft));
				else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft == typeof(string)) f.SetValue(c, "");
				else if (ft == typeof(TextAsset)) f.SetValue(c, new TextAsset { name = f.Name });
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
			}
		} finally { filling.Remove(t); }
	}

	// Instantiate: clone the tree, components by memberwise clone, references inside the tree remapped
	internal static Object Clone(Object original) {
		var src = original as GameObject ?? (original as Component)?.gameObject;
		if (src is null) return original.CloneRaw();
		var map = new Dictionary<Object, Object>();
		var root = CloneTree(src, map);
		root.name = src.name + "(Clone)";
		foreach (var n in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList()) Remap(n, map);
		root.transform.localPosition = src.transform.position; root.transform.localRotation = src.transform.rotation;
		if (root.activeInHierarchy) Propagate(root, true);
		return map[original];
	}
	static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map) {
		var g = new GameObject(s.name) { active = s.active };
		map[s] = g; map[s.transform] = g.transform; g.transform.CopyFrom(s.transform);
		foreach (var c in s.comps) {
			if (c is Transform) continue;
			// Each component is a memberwise copy, so private non-serialized fields keep their
			// values. Reference-type fields other than the Objects, arrays and List<T> that Remap
			// replaces stay shared with the source. Unity's Instantiate copies only serialized
			// data.
			var n = (Component)c.CloneRaw(); n.go = g; g.comps.Add(n); map[c] = n;
			if (n is MonoBehaviour m) { m.awoken = m.started = false; behaviours.Add(m); }
		}
		foreach (var ch in s.transform.children) CloneTree(ch.go, map).transform.Attach(g.transform);
		return g;
	}
	static void Remap(Component n, Dictionary<Object, Object> map) {
		object R(object v) => v is Object o && !(o is null) && map.TryGetValue(o, out var r) ? r : v;
		foreach (var f in Fields(n.GetType(), false)) {
			var v = f.GetValue(n);
			if (v is Object) f.SetValue(n, R(v));
			else if (v is Array a) { var b = (Array)a.Clone(); if (b is Object[]) for (int i = 0; i < b.Length; i++) b.SetValue(R(b.GetValue(i)), i); f.SetValue(n, b); }
			else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				var l2 = (IList)Activator.CreateInstance(v.GetType(), v);
				for (int i = 0; i < l2.Count; i++) l2[i] = R(l2[i]);
				f.SetValue(n, l2);
			}
		}
	}
}
}
