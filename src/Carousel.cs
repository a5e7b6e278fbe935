/*
 * Lays out one package object per pack of CoreData.Packs in a horizontal row, scrolled by a
 * fractional position counted in packages, where the package at that index sits at offset zero.
 * Each enable rebuilds the row and plays an intro sliding in from two packages to the right onto
 * the current child's pack. After that, Update eases position toward target every frame. Drags
 * move both directly and snap to the nearest package on release, and a tap without a drag picks a
 * package through SelectPackage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Disney.DMOAnalytics;

public class Carousel : SceneMonoSingleton<Carousel>, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
	public GameObject PackagePrefab;

	public bool PlayingIntro { get; private set; }

	private const float IntroTime = 0.5f;

	private List<Package> packages = new List<Package>();
	private List<Pack> packs = new List<Pack>();
	private float position; // scroll position in packages: the index at the centre
	/// <summary>
	/// Index that position eases toward; a drag sets it equal to position.
	/// </summary>
	private float target;
	/// <summary>
	/// Set by any drag after pointer down, so that the drag's release is not taken as a tap.
	/// </summary>
	private bool dragged;

	// Distance between two packages: a third of the screen.
	public float GetRefferenceSize()
	{
		return Screen.width / 3f;
	}

	void OnEnable()
	{
		Transform content = transform.Find("Content");
		foreach (Transform child in content)
		{
			Destroy(child.gameObject);
		}
		packages.Clear();
		packs = new List<Pack>(CoreData.Packs);

		int selected = 0;
		foreach (Pack pack in packs)
		{
			GameObject item = Instantiate(PackagePrefab);
			item.name = pack.packId;
			item.transform.SetParent(content, false);
			Package package = item.GetComponent<Package>();
			package.SetIndex(packages.Count);
			// A package with no flowers gets a one-element list holding null, so its list is never
			// empty here.
			if (package.availableFlowers == null || package.availableFlowers.Count == 0)
			{
				package.availableFlowers = new List<Sprite> { null };
			}

			string titleImage = Path.Combine(pack.assetPath, "titleImage.png");
			if (File.Exists(titleImage))
			{
				item.GetComponent<Image>().sprite = SpriteUtils.CreateSprite(File.ReadAllBytes(titleImage));
			}

			// selected ends on the last pack matching the current child's pack, or stays 0 when
			// none matches or there is no child.
			Child child = ChildManager.CurrentChild;
			if (child != null && child.CurrentPack != null && child.CurrentPack.packId == pack.packId)
			{
				selected = packages.Count;
			}
			packages.Add(package);
		}

		var ets = new Dictionary<string, object>();
		ets.Add("location", Constants.PAGE_VIEW_PACK_MENU);
		DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", ets);

		StartCoroutine(PlayIntro(selected));
	}

	void OnDisable()
	{
		PlayingIntro = false;
	}

	// The packages slide in from the right to the selected one.
	private IEnumerator PlayIntro(int index)
	{
		PlayingIntro = true;
		target = index;
		float start = Time.time;
		while (Time.time - start < IntroTime)
		{
			// Example: for index 3, position starts at 5, is 4 at 0.25 s and reaches 3 at 0.5 s.
			position = Mathf.Lerp(index + 2, index, (Time.time - start) / IntroTime);
			Layout();
			yield return null;
		}
		position = index;
		PlayingIntro = false;
	}

	void Update()
	{
		if (!PlayingIntro)
		{
			// With frames of 1/30 s the factor is 10/30, so each frame closes a third of the gap,
			// and within 0.001 it snaps exactly onto target.
			position = Mathf.Abs(position - target) < 0.001f ? target : Mathf.Lerp(position, target, 10 * Time.deltaTime);
			Layout();
		}
	}

	private void Layout()
	{
		for (int i = 0; i < packages.Count; i++)
		{
			packages[i].normDist = i - position;
			RectTransform rt = packages[i].GetComponent<RectTransform>();
			// Example: on a 1136-wide screen the spacing is about 378.67, so package 2 at position
			// 1 sits 378.67 right of the centred one.
			rt.anchoredPosition = new Vector2((i - position) * GetRefferenceSize(), rt.anchoredPosition.y);
		}
	}

	// A tap on package `index`: the centred one opens its pack area, another one scrolls to the centre.
	public void SelectPackage(int index)
	{
		if (PlayingIntro || index < 0 || index >= packages.Count)
		{
			return;
		}

		// Compared with the rounded target rather than position, so a tap on the package already
		// being scrolled to opens it.
		if (index != Mathf.RoundToInt(target))
		{
			target = index;
			return;
		}

		Pack pack = packs[index];
		ChildManager.CurrentChild.CurrentPack = pack;

		var ets = new Dictionary<string, object>();
		ets.Add("button_pressed", "pack");
		ets.Add("from_location", Constants.PAGE_VIEW_PACK_MENU);
		ets.Add("to_location", pack.DMOAnalyticsId);
		DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", ets);

		SoundManager.Instance.PlayEffect(Effects.Click2);
		MenuController.Instance.ChangeScreenTo(MenuController.Screen.PackArea);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		dragged = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		dragged = true;
		// A rightward drag lowers position; the clamp keeps it within 0 to count minus 1, and at 0
		// for an empty row.
		position = Mathf.Clamp(position - eventData.delta.x / GetRefferenceSize(), 0, Mathf.Max(0, packages.Count - 1));
		target = position;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		target = Mathf.Round(position);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!dragged)
		{
			// Example: a tap at x 947 on a 1136 screen gives offset (947 - 568) / 378.67, about 1,
			// so with target 2 package 3 is picked.
			float offset = (eventData.position.x - Screen.width / 2f) / GetRefferenceSize();
			SelectPackage(Mathf.RoundToInt(target + offset));
		}
	}
}
