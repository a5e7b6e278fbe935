/*
 * Builds a horizontal, snapping carousel of a pack's playable content inside a ScrollRect and
 * turns taps on it into selection events. LoadPack clears the container, then CreateItems lays out
 * one prefab per accepted content entry, plus an optional locked item for a linked pack, and
 * slides the container in with an intro coroutine. Drag callbacks, PointerUp and item clicks
 * update CenteredItem and set a target normalized position that Update eases toward. _IsDragging
 * and _IsSnapping gate taps, so selection only fires while the carousel is at rest, and
 * OnValueChanged shrinks items by their distance from the viewport centre.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using System.IO;


public class PackAreaCarouselController : MonoBehaviour
{
	/// <summary>
	/// Receives the centred item's 0-based index among the container's children.
	/// </summary>
	public delegate void OnItemSelectedHandler(int index);

	public OnItemSelectedHandler OnItemSelected;

	#region Private Vars
	private GameObject _ScrollView;
	private GameObject _ContentContainer;
	private ScrollRect _ScrollRect;
	private RectTransform _ContentContainerRT;
	private RectTransform _ScrollViewRT;
	private Coroutine _IntroCoroutine;
	#endregion

	public GameObject ItemPrefab;

	/// <summary>
	/// A third of the viewport width, so three cells show at once; set in CreateItems and used by
	/// PointerUp to work out which cell a tap hit.
	/// </summary>
	private float cellWidth;

	/// <summary>
	/// Target ScrollRect horizontalNormalizedPosition (0 to 1) that Update lerps toward while
	/// _IsSnapping is set.
	/// </summary>
	private float _SnapNormalizedPosition;

	private bool _IsSnapping = false;
	/// <summary>
	/// Also held true for the whole intro animation so taps are ignored until it finishes.
	/// </summary>
	private bool _IsDragging = false;

	public int CenteredItem;

	// Use this for initialization
	void Awake()
	{
		_ScrollView = gameObject;
		// Expects a child named "Container" plus ScrollRect and RectTransform components on this
		// object.
		_ContentContainer = transform.Find("Container").gameObject;
		_ScrollRect = _ScrollView.GetComponent<ScrollRect>();
		_ContentContainerRT = _ContentContainer.GetComponent<RectTransform>();
		_ScrollViewRT = _ScrollView.GetComponent<RectTransform>();
	}
	
	public void LoadPack(Pack pack) {
		foreach(Transform child in transform.Find("Container")) {
			// Unity's Destroy is deferred to the end of the frame, so old children still sit under
			// the container while CreateItems adds the new ones.
			GameObject.Destroy(child.gameObject);
		}
		CreateItems(pack);
	}

	private void CreateItems(Pack pack)
	{
		_IsDragging = true;

		cellWidth = _ScrollViewRT.rect.width / 3;
		float cellHalfWidth = cellWidth / 2;
		// Starting at 1 leaves an empty cell on the left; with a 900 wide viewport, cellWidth is
		// 300 and the first item's centre is 300*1+150=450, the viewport centre when the container
		// sits at x 0.
		int i = 1;
		
		foreach(var content in pack.Content) {
			if(!IsContentAcceptable(content.Type)) {
				continue;
			}

			var itemGO = Instantiate<GameObject>(ItemPrefab);
			itemGO.transform.SetParent(_ContentContainer.transform ,false);
			
			// Copied per iteration so each closure keeps its own value; subtracting 1 gives the
			// item's 0-based child index.
			int localIndex = i;
			itemGO.GetComponent<Clicker>().OnClick = () => ItemClick(localIndex - 1);
			
			RectTransform itemRT = itemGO.GetComponent<RectTransform>();
			itemRT.anchoredPosition = new Vector2(cellWidth * i + cellHalfWidth, 0);
			Image itemImage = itemGO.GetComponent<Image>();

			// ThumbImage is read as a file path synchronously, so a missing file throws here.
			byte[] fileData = File.ReadAllBytes(content.ThumbImage);
			itemImage.sprite = SpriteUtils.CreateSprite(fileData);
			Text itemText = itemGO.transform.Find("Title").GetComponent<Text>();
			itemText.text = content.Title;
			itemText.color = pack.fontColor;

			i++;
		}

		/**
		 * Handle linking packs here
		 */

		// Add locked pack here
		PackShopItem linkedPack = GetLinkingPack();
		// Records the linked pack id on the current pack, or null when none qualifies.
		ChildManager.CurrentChild.CurrentPack.link_pack = linkedPack == null ? null : linkedPack.packId;
		if(linkedPack != null) {
			var itemGO = Instantiate<GameObject>(ItemPrefab);
			itemGO.transform.SetParent(_ContentContainer.transform ,false);

			RectTransform itemRT = itemGO.GetComponent<RectTransform>();
			itemRT.anchoredPosition = new Vector2(cellWidth * i + cellHalfWidth, 0);
			Image itemImage = itemGO.GetComponent<Image>();

			byte[] fileData = File.ReadAllBytes(linkedPack.lockedImagePath);
			itemImage.sprite = SpriteUtils.CreateSprite(fileData);
			int localIndex = i;
			itemGO.GetComponent<Clicker>().OnClick = () => ItemClick(localIndex - 1);
			i++;
		}

		// We just need some more space before that only item, otherwise it feels off.
		i++;
		// E.g. three items and no link: i is 4 after the loop and 5 after the extra cell, so the
		// width is 5*cellWidth.
		float newWidth = i * cellWidth;
		_ContentContainerRT.sizeDelta = new Vector2(newWidth, 0);
		Vector2 pos = _ContentContainerRT.anchoredPosition;
		// Starts the container a full content width to the left so the intro slides it in to x 0.
		pos.x = -newWidth;
		_ContentContainerRT.anchoredPosition = pos;	
		if(_IntroCoroutine != null) StopCoroutine(_IntroCoroutine);
		_IntroCoroutine = StartCoroutine(PlayIntroAnimation());
	}
	
	/**
	 * Returns null if this pack is not the linking pack for this family.
	 */
	PackShopItem GetLinkingPack() {
		if(ParentsAreaLayer.CheckInternetConnected()) {
			// Sort packs by their id so they don't show in random order.
			List<PackShopItem> sortedItems = new List<PackShopItem>(CoreData.PackShopItems);
			// Sorting by id makes the result deterministic when several shop entries match.
			sortedItems.Sort((a, b) => a.packId.CompareTo(b.packId));
		
			// The active pack is a linking pack for another pack.
			foreach(PackShopItem item in sortedItems) {
				if(item.packId == ChildManager.CurrentChild.CurrentPack.packId && item.linkedPacks != null) {
					// Loop the linked packs and see if they should be shown.
					foreach(var linkedPackId in item.linkedPacks) {
						if(linkedPackId == null) {
							continue;
						}
						// If the pack is null it means that it isn't currently visible in the Pack Area so it should be displayed as a link.
						Pack packIsVisible = CoreData.Packs.FirstOrDefault(p => p.packId == linkedPackId);
						PackShopItem itemIsVisible = CoreData.PackShopItems.FirstOrDefault(p => p.packId == linkedPackId);
						// The first linked id with a shop entry but no Pack in CoreData.Packs is
						// returned as the locked item.
						if(packIsVisible == null && itemIsVisible != null) {
							return itemIsVisible;
						}
					}
				}
			}
		}
		
		return null;
	}

	private IEnumerator PlayIntroAnimation(int toIndex = 0)
	{
		float animLength = 1;
		float y = _ContentContainerRT.anchoredPosition.y;
		yield return new WaitForSeconds(0.25f);
		
		float startPos = _ContentContainerRT.anchoredPosition.x;
		int endPos = 0;
		float startTime = Time.time;

		bool isDone = false;
		while(!isDone) {
			float time = Time.time - startTime;
			// Lerp clamps t to 0..1, so a late frame lands exactly on endPos rather than
			// overshooting.
			float currentPos = Mathf.Lerp(startPos, endPos, time / animLength);
			_ContentContainerRT.anchoredPosition = new Vector2(currentPos, y);
			
			yield return new WaitForEndOfFrame();

			// Checked after the yield with the pre-yield time, so one more frame runs before the
			// loop ends.
			isDone = time >= animLength;
		}

		_ContentContainerRT.anchoredPosition = new Vector2(endPos, y);
		// Clearing the flag here is what re-enables taps after LoadPack.
		_IsDragging = false;
	}

	private bool IsContentAcceptable(string contentType) {
		// Entries with any other type get no item and do not consume an index.
		return contentType == "catchinggame" || contentType == "video" || contentType == "ruboutgame" || contentType == "whackamole" || contentType == "sequencegame" || contentType == "placementgame" || contentType == "story" || contentType == "sticker";
	}

	void OnItemClick(BaseEventData arg, int itemIndex) {
		ScrollToItem(itemIndex);
		arg.Reset();
	}

	void Update()
	{
		if(_IsSnapping) {
			// The factor is 120*elasticity*deltaTime; with elasticity 0.1 at 60 fps it is 0.2,
			// closing a fifth of the remaining gap each frame, and snapping ends within 0.0001.
			float newPos = Mathf.Lerp(_ScrollRect.horizontalNormalizedPosition, _SnapNormalizedPosition, 120 * _ScrollRect.elasticity * Time.deltaTime);
			_ScrollRect.horizontalNormalizedPosition = newPos;
			if(Mathf.Abs(_ScrollRect.horizontalNormalizedPosition - _SnapNormalizedPosition) < 0.0001)
				_IsSnapping = false;
		}
	}
	
	public void OnValueChanged()
	{
		foreach(Transform child in _ContentContainer.transform)
		{
		// 0 middle 1 right edge
			float normDist =  GetNormalizedDistanceFromCenter(child.gameObject);
			float scale = ComputeScale(normDist);
			if(scale < 1)
			{
				child.gameObject.GetComponent<RectTransform>().localScale = new Vector3(scale,scale,1);
			}
		}
	}
	
	/// <summary>
	/// Linear ramp from 1 at distance 0.2 to 0.72 at 0.7, clamped outside; a=-0.56 and b=1.112, so
	/// distance 0.45 gives 0.86.
	/// </summary>
	private float ComputeScale(float normDist)
	{
		float startValue = 0.2f;
		float endValue = 0.7f;
		float sMax = 1f;
		float sMin = 0.72f;
		if(normDist < startValue)
			return sMax;
		if(normDist > endValue)
			return sMin;
		
		float a = (sMax - sMin)/(startValue-endValue);
		float b = sMax - a* startValue;
		
		return normDist * a + b;
	}

	private float GetNormalizedDistanceFromCenter(GameObject item)
	{
		float diff = _ContentContainerRT.anchoredPosition.x;
		var refPos = _ScrollViewRT.rect.width / 2;
		var itemPos = item.GetComponent<RectTransform>().anchoredPosition.x;

		float dist = refPos-(itemPos+diff);

		// 0 when the item's centre is at the viewport centre and 1 at either edge; items further
		// out give values above 1.
		return Mathf.Abs(dist) / ( _ScrollViewRT.rect.width / 2);
	}
	
	public void PointerUp(object arg)
	{
		PointerEventData data = arg as PointerEventData;

		if(_IsDragging || _IsSnapping)
			return;

		float screenWidth = _ScrollViewRT.rect.width;
		// Maps the screen x into viewport units; with width 900 a tap at 80% of the screen is 720,
		// |720-300-450|=30 is under 150, so the next item is scrolled to.
		float touchPosition = (data.position.x / Screen.width) * screenWidth;

		if(Mathf.Abs(touchPosition - screenWidth / 2) < cellWidth / 2) {
			Debug.Log("Enter Game");
			if(OnItemSelected != null) OnItemSelected(CenteredItem);
		}
		else {
			if(Mathf.Abs(touchPosition - cellWidth - screenWidth / 2) < cellWidth / 2) {
				ScrollToItem(CenteredItem + 1);
			}
			if(Mathf.Abs(touchPosition + cellWidth - screenWidth / 2) < cellWidth / 2) {
				ScrollToItem(CenteredItem - 1);
			}
		}
	}

	void ItemClick(int itemIndex)
	{
		if(_IsDragging == true || _IsSnapping == true)
			return;
		
		// Only the centred item or its direct neighbours react; other taps are ignored.
		if(itemIndex == CenteredItem) {
			Debug.Log("Enter Game 2");
			if(OnItemSelected != null) OnItemSelected(itemIndex);
		} else if(itemIndex == CenteredItem + 1 || itemIndex == CenteredItem - 1) {
			ScrollToItem(itemIndex);
		}
	}
	
	public void DragStart()
	{
		_IsSnapping = false;
		_IsDragging = true;
		// Stopping the intro hands control to the user's drag.
		if(_IntroCoroutine != null) StopCoroutine(_IntroCoroutine);
	}
	
	public void DragEnd()
	{
		int itemIndex;
		float deltaPos = GetPositionClosestToTheCenter(out itemIndex);
		// Normalized position is the item offset over the scrollable range; viewport 900 and
		// content 1500 with the item centred at 750 gives (750-450)/600=0.5.
		_SnapNormalizedPosition = deltaPos / (_ContentContainerRT.rect.width - _ScrollViewRT.rect.width);
		CenteredItem = itemIndex;
		_IsSnapping = true;
		_IsDragging = false;
	}
	
	private float GetPositionClosestToTheCenter(out int itemIndex)
	{
		var diff = _ContentContainerRT.anchoredPosition.x;
		var refPos = _ScrollViewRT.rect.width / 2;
		float minDelta = float.MaxValue;
		
		float itemRelativePosition = 0;
		int centeredItemIndex = 0;
		int itemIndexCounter = 0;
		
		foreach(Transform child in _ContentContainer.transform)
		{
			var itemPos = child.gameObject.GetComponent<RectTransform>().anchoredPosition.x;
			float dist = Mathf.Abs(refPos - (itemPos + diff));
			// Strict comparison keeps the earlier child on ties; an empty container returns 0 and
			// index 0.
			if(dist < minDelta)
			{
				minDelta = dist;
				//Destination in the middle of the element so we remove half its lenght and the half of the screen
				itemRelativePosition = itemPos - refPos;
				centeredItemIndex = itemIndexCounter;
			}
			itemIndexCounter++;
		}
		
		itemIndex = centeredItemIndex;
		return itemRelativePosition;
	}
	
	public void ScrollToItem(int itemIndex)
	{
		float halfScreenWidth = _ScrollViewRT.rect.width / 2;
		int contentCounter = 0;
		
		foreach(Transform child in _ContentContainer.transform)
		{
			// An index that matches no child, such as -1 or one past the last, leaves the state
			// unchanged.
			if(contentCounter == itemIndex) {
				float itemPosition = child.gameObject.GetComponent<RectTransform>().anchoredPosition.x;
				float relativeItemPosition = itemPosition - halfScreenWidth;
				_SnapNormalizedPosition = relativeItemPosition / (_ContentContainerRT.rect.width - _ScrollViewRT.rect.width);
				CenteredItem = itemIndex;
				_IsSnapping = true;
				break;
			}
			contentCounter++;
		}
	}
}
