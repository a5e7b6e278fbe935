// Stand-in for Unity's rendering and animation components (UnityEngine): Material (textures by property name),
// Renderer/MeshRenderer/SpriteRenderer, Animator (plays nothing) and Animation. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
public class Material : Object {
	readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	public void SetTexture(string name, Texture value) => textures[name] = value;
	public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
}

public class Renderer : Component {
	Material _material;
	public Material material { get => _material ??= new Material(); set => _material = value; }
}
public class MeshRenderer : Renderer { }
public class SpriteRenderer : Renderer {
	public Sprite sprite { get; set; }
}

public sealed class Animator : Behaviour {
	public void SetBool(string name, bool value) { } // no animations are played
}

public sealed class Animation : Behaviour {
	// no clips in the stand-in: nothing starts, as in Unity without a default clip
	public bool Play() => false;
}
}
