/*
 * A modal prompt with up to three buttons that a coroutine can wait on. Show fills in the message
 * and button labels, activates the object, and yields every frame until a button's click handler
 * calls Press. It then deactivates itself, and the caller reads ButtonPressed to learn the choice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MessagePrompt : MonoBehaviour
{
	public enum Buttons
	{
		None,
		Left,
		Middle,
		Right,
	}

	public Buttons ButtonPressed { get; private set; }

	private bool isShown;

	void Awake()
	{
		// Starts hidden unless Show has already run, because activating an inactive object for the
		// first time is what triggers Awake.
		if (!isShown)
		{
			gameObject.SetActive(false);
		}
	}

	public IEnumerator Show(string message, string middle)
	{
		return Show(message, null, middle, null);
	}

	public IEnumerator Show(string message, string left, string right)
	{
		return Show(message, left, null, right);
	}

	private IEnumerator Show(string message, string left, string middle, string right)
	{
		isShown = true;
		ButtonPressed = Buttons.None;
		gameObject.SetActive(true);
		transform.Find("Message").GetComponent<Text>().text = message;
		SetButton("Left", left);
		SetButton("Middle", middle);
		SetButton("Right", right);

		while (ButtonPressed == Buttons.None)
		{
			yield return null;
		}

		isShown = false;
		gameObject.SetActive(false);
	}

	private void SetButton(string name, string label)
	{
		Transform button = transform.Find(name);
		// A null label hides that button; each public overload passes null for the positions it
		// does not use.
		button.gameObject.SetActive(label != null);
		button.Find("Text").GetComponent<Text>().text = label;
	}

	// On-click of the buttons: 1 left, 2 middle, 3 right.
	public void Press(int button)
	{
		// The int is cast directly, so 1, 2 and 3 give Left, Middle and Right, and 0 leaves Show
		// waiting.
		ButtonPressed = (Buttons)button;
	}
}
