/*
 * Places one carousel element on an arc and drives its selected animation from normDist, the
 * element's signed distance from the carousel centre. Start randomizes the offset, scale and
 * sprite of its Flowers child once. Update recomputes only when normDist changes, and OnDisable
 * sets the cached value to NaN, which equals nothing, so the first Update after re-enabling
 * recomputes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Package : MonoBehaviour 
{
	public float normDist=0f;
	public List<Sprite> availableFlowers;
	
	private RectTransform rt;
	private RectTransform flower;
	private Animator animator;
	private int index;
	private float lastNormDist;

	/// <summary>
	/// Beyond this absolute distance the element lies flat with no tilt.
	/// </summary>
	private const float minDist = 1.5f;
	private const float radiusScale = 3.3f;
	private const float flowerPositionMargin = 20f;
	private const float flowerScaleMargin = 0.3f;

	// Use this for initialization
	void Start () 
	{
		rt = GetComponent<RectTransform> ();
		animator = GetComponent<Animator> ();
		flower = transform.Find ("Flowers").GetComponent<RectTransform>();
		var v = flower.anchoredPosition;
		v.x = Random.Range(-flowerPositionMargin, flowerPositionMargin);
		v.y = Random.Range(-flowerPositionMargin, flowerPositionMargin);
		flower.anchoredPosition = v;
		var s = flower.localScale;
		s.x = Random.Range(1 - flowerScaleMargin, 1 + flowerScaleMargin);
		s.y = s.x;
		s.z = s.x;
		flower.localScale = s;
		// The integer Random.Range excludes the max, so any sprite in the list can be picked.
		flower.GetComponent<UnityEngine.UI.Image> ().sprite = availableFlowers[Random.Range(0, availableFlowers.Count)];
	}

	void OnDisable() {
		lastNormDist = float.NaN;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(lastNormDist == normDist) 
			return;
		lastNormDist = normDist;
		if (Mathf.Abs(normDist) < minDist)
		{
			//Circle eq x^2 + y^2 = r^2
			float distance = (SceneMonoSingleton<Carousel>.Instance.GetRefferenceSize() * normDist);
			float r = SceneMonoSingleton<Carousel>.Instance.GetRefferenceSize()* radiusScale;
			float r2 = r * r;
			Vector3 v = rt.anchoredPosition;

			// Drops the element onto a circle of radius r centred r below the baseline; reference
			// size 100 gives r 330, and normDist 1 gives y about -15.5.
			v.y = Mathf.Sqrt(r2 - distance*distance) - r;
			rt.anchoredPosition = v;

			// Law of cosines treating distance as a chord; with d 100 and r 330 t is about 0.954,
			// an angle near 17.4 degrees, signed like normDist.
			float t = (2*r2 - distance * distance)/(2*r2);
			float angle = Mathf.Acos(t) * Mathf.Rad2Deg;
			
			transform.rotation = Quaternion.Euler(new Vector3(0,0, (Mathf.Sign(normDist)* angle)));
		} 

		else
		{
            Vector3 v = rt.anchoredPosition;
            v.y = 0;
            rt.anchoredPosition = v;
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

		if (Mathf.Abs (normDist) < 0.05f) 
		{
			// Set only with no touch, no held mouse button and no intro playing; otherwise the
			// previous value stays.
			if (Input.touchCount == 0 && !Input.GetMouseButton (0) && !SceneMonoSingleton<Carousel>.Instance.PlayingIntro) 
			{
				animator.SetBool ("selected", true);
			}
				
		} 

		else 
		{
			animator.SetBool ("selected", false);
		}
	}

	public void SetIndex(int i) {
		index = i;
	}
	
	public int GetIndex() {
		return index;
	}
}
