// Stand-in for the CustomParticleSystem component (a particle renderer for Cocos2D particle files): keeps its
// settings and whether it is emitting; draws nothing.
using UnityEngine;

public class CustomParticleSystem : MonoBehaviour {
	public TextAsset EmitterFile;
	public GameObject emitterOrigin;
	public float scale = 1f;
	public bool AutoLoop;
	public byte[] Settings { get; private set; }
	public bool IsEmitting { get; private set; }

	public void InitFromFile() => InitWithByteArray(EmitterFile != null ? EmitterFile.bytes : new byte[0]);
	public void InitWithByteArray(byte[] data) => Settings = data;
	public void resetSystem() => IsEmitting = true;
	public void stopSystem() => IsEmitting = false;
	public void Disable() => enabled = false;
}
