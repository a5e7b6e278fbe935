using UnityEngine;

public class FallingItem : MonoBehaviour
{
	public float FallingSpeed;
	public CatchingGameFallingAnimation animation;
	public string CatchSound;
	public string MissSound;
	public string CatchParticle;
	public int Score;
	public int ExtraTime;
	
    // Use this for initialization
    void Start()
    {
		
    }
    
    // Update is called once per frame
    void Update()
    {
        Vector3 pos = transform.localPosition;
		// Scaled by deltaTime, so the speed is frame-rate independent. A FallingSpeed of 2 moves
		// 200 local units per second downward.
		pos.y -= (FallingSpeed * Time.deltaTime * 100f);
		transform.localPosition = pos;
    }
}
