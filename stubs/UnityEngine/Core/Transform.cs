// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (the object tree; world position = sum of
// local positions up the parent chain). Find makes a missing child on demand (stands in for the scene's objects).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
public class Transform : Component, IEnumerable {
	internal readonly List<Transform> children = new List<Transform>();
	Transform _parent;
	public Vector3 localPosition, localScale = Vector3.one;
	public Quaternion localRotation = Quaternion.identity;
	public Transform parent { get => _parent; set => SetParent(value, true); }
	public Transform root => _parent == null ? this : _parent.root;
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];
	public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	public Vector3 position {
		// Parents' rotation and scale are not applied here, unlike Unity, which applies them to
		// the child's local position.
		get => _parent == null ? localPosition : _parent.position + localPosition;
		set => localPosition = _parent == null ? value : value - _parent.position;
	}
	public Quaternion rotation {
		get => _parent == null ? localRotation : _parent.rotation * localRotation;
		set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
	}
	public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
	public void SetParent(Transform p, bool worldPositionStays = true) {
		if (p == _parent || go.destroyed) return;
		bool was = go.activeInHierarchy; var pos = position; var rot = rotation;
		Attach(p);
		if (worldPositionStays) { position = pos; rotation = rot; }
		if (go.activeInHierarchy != was) EngineHost.Propagate(go, !was);
	}
	internal void Attach(Transform p) { _parent?.children.Remove(this); _parent = p; p?.children.Add(this); }
	public Transform Find(string n) {
		var t = this;
		foreach (var s in n.Split('/').Where(s => s.Length > 0)) {
			var c = t.children.FirstOrDefault(x => x.name == s);
			// Unity's Find returns null for a missing child instead of making one.
			if (c == null) { c = new GameObject(s).transform; c.SetParent(t, false); }
			t = c;
		}
		return t;
	}
	public void SetAsLastSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Add(this); } }
	public int GetSiblingIndex() => _parent?.children.IndexOf(this) ?? 0;
	internal virtual void CopyFrom(Transform o) { localPosition = o.localPosition; localScale = o.localScale; localRotation = o.localRotation; }
}

public sealed class RectTransform : Transform {
	public Vector2 sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f), anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
	public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
	public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	internal override void CopyFrom(Transform o) {
		base.CopyFrom(o);
		if (o is RectTransform r) { sizeDelta = r.sizeDelta; pivot = r.pivot; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
	}
}
}
