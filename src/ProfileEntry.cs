/*
 * A profile slot whose child is the one at the slot's sibling index in ChildManager. Refresh shows
 * either an Add button, or the child's name, a Delete button and an avatar. Animate scales the
 * slot in or out over 0.3 s, and a newer Animate call cancels any older one through a run counter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class ProfileEntry : MonoBehaviour
{
	private const float Duration = 0.3f;

	private bool isShown;
	private bool inflateFinished;
	/// <summary>
	/// Each Animate call increments this; a running animation stops as soon as the counter no
	/// longer equals the value it took.
	/// </summary>
	private int animationRun;

	void Awake()
	{
		if (!isShown)
		{
			transform.localScale = Vector3.zero;
			gameObject.SetActive(false);
		}
	}

	void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		Child child = ChildManager.Instance.GetChild(transform.GetSiblingIndex());
		transform.Find("Add").gameObject.SetActive(child == null);
		transform.Find("Delete").gameObject.SetActive(child != null);
		transform.Find("Name").GetComponent<Text>().text = child == null ? string.Empty : child.Name;

		Image avatar = transform.Find("Avatar").GetComponent<Image>();
		avatar.gameObject.SetActive(child != null);
		if (child == null)
		{
			return;
		}

		// An index inside the shared sprite list selects a built-in avatar. Any other index falls
		// back to the photo file under the persistent data path, or to no sprite if that file is
		// missing.
		if (child.ImageIdx >= 0 && child.ImageIdx < ChildManager.Instance.imageSpriteList.Count)
		{
			avatar.sprite = ChildManager.Instance.imageSpriteList[child.ImageIdx];
		}
		else
		{
			string photoPath = Application.persistentDataPath + "/Photos/" + child.Photo;
			avatar.sprite = File.Exists(photoPath) ? SpriteUtils.CreateSprite(File.ReadAllBytes(photoPath)) : null;
		}
	}

	// Inflates the slot (show) or shrinks it away; a fade tells Profiles when it is done.
	public IEnumerator Animate(float delay, bool show, bool fade)
	{
		int run = ++animationRun;
		inflateFinished = false;
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		if (show)
		{
			isShown = true;
			gameObject.SetActive(true);
			Refresh();
		}

		float start = Time.time;
		while (Time.time - start < Duration)
		{
			if (run != animationRun)
			{
				yield break;
			}
			// The scale grows linearly: 0.15 s into the 0.3 s run gives 0.5, and a hide at the
			// same moment gives 1 - 0.5.
			float s = (Time.time - start) / Duration;
			s = show ? s : 1 - s;
			transform.localScale = new Vector3(s, s, 1);
			yield return null;
		}

		if (run != animationRun)
		{
			yield break;
		}

		transform.localScale = show ? Vector3.one : Vector3.zero;
		// Only a completed show sets this to true, so HasInflateFinished is false during any
		// animation, after a cancelled one, and after a hide.
		inflateFinished = show;
		if (!show)
		{
			isShown = false;
			gameObject.SetActive(false);
			if (fade)
			{
				Profiles.Instance.FadeProfileButtonsFinished();
			}
		}
	}

	public bool HasInflateFinished()
	{
		return inflateFinished;
	}
}
