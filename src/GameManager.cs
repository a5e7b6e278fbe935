/*
 * Registers a handler on the sibling Panel's activation event when the object wakes, and removes
 * it when the object is destroyed.
 */
using UnityEngine;


public class GameManager : MonoBehaviour {

	private static GameManager current;
	private Panel panel;


    public static GameManager Current
    {
        get
        {
            return current;
        }
    }

    void Awake()
    {
        // Assumes a Panel component is on the same GameObject; without one this line throws.
        panel = this.gameObject.GetComponent<Panel>();
        panel.OnPanelActivated += OnPanelActivated;
    }

	// Update is called once per frame
	void Update () 
	{
	
	}
	


	/// <summary>
	/// Unsubscribing keeps the Panel from holding a delegate to this destroyed component.
	/// </summary>
	void OnDestroy()
    {
        panel.OnPanelActivated -= OnPanelActivated;
    }

    void OnPanelActivated()
    {

    }
}
