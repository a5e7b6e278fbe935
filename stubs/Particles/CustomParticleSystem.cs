// Stand-in for the CustomParticleSystem component (a particle renderer for Cocos2D particle files): draws nothing.
using UnityEngine;

public class CustomParticleSystem : MonoBehaviour {
	public TextAsset EmitterFile;
	public GameObject emitterOrigin;
	public float scale = 1f;
	public bool AutoLoop;

	public void InitFromFile() { }
	public void InitWithByteArray(byte[] data) { }
	public void resetSystem() { }
	public void stopSystem() { }
	public void Disable() => enabled = false;
}
