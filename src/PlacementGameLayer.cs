/*
 * Runs the placement game, where the child drags carousel items onto targets. Init loads the music
 * and the named sounds, and StartGame rebuilds the targets and carousel items from the current
 * level. A press stores PressPosition in layer coordinates, and BeginDrag needs it to decide
 * whether the drag began on an item. Dragged is the shared state: while it is set, the carousel
 * item is hidden and the single PlacementItem image follows the pointer in Update. EndDrag on a
 * target accepts the item only on a correct match, and the game ends once every correct item is
 * placed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SpriteLib;

public class PlacementGameLayer : ContentLayer, IPointerDownHandler {
	public GameObject CarouselItemPrefab;
	public GameObject TargetPrefab;

	private List<PlacementGameSource> Sources = new List<PlacementGameSource>();
	private List<PlacementGameTarget> Targets = new List<PlacementGameTarget>();
	private PlacementGameSource Dragged;
	private int PlacedCount;
	private Vector2 PressPosition;

	public new PlacementGame Model { get { return (PlacementGame)base.Model; } }
	private PlacementLevelModel CurrentLevel { get { return (PlacementLevelModel)base.CurrentLevel; } }
	public bool IsDragging { get { return Dragged != null; } }

	public override void Init() {
		base.Init();
		ShowSplash();
		StartCoroutine(SoundManager.Instance.StreamBackgroundMusicFromFile(Model.Music));
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_intro", Model.vo_intro, 1));
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_help", Model.vo_help, 1));
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_end", Model.vo_end, 1));
		StartCoroutine(SoundManager.Instance.LoadGameSound("select", Model.SelectSound, 1));
		StartCoroutine(SoundManager.Instance.LoadGameSound("drop", Model.DropSound, 1));
		StartCoroutine(SoundManager.Instance.LoadGameSound("done", Model.DoneSound, 1));
		// Registered as vo_encourage1 to vo_encourageN, the names EndDrag builds when it picks an
		// encouragement.
		for (int i = 0; i < Model.vo_encourage.Count; i++) {
			StartCoroutine(SoundManager.Instance.LoadGameSound("vo_encourage" + (i + 1), Model.vo_encourage[i], 1));
		}
	}

	private void OnDestroy() {
		if (SoundManager.HasInstance) {
			SoundManager.Instance.StopStreamBackgroundMusic();
			SoundManager.Instance.UnloadGameSounds();
		}
	}

	protected override void LoadLevelData() {
		base.LoadLevelData();
		StartCoroutine(LoadLevelDataCor());
	}

	private IEnumerator LoadLevelDataCor() {
		yield return StartCoroutine(LoadLevelDataBaseCor(p => CommonUI.ShowProgressBar(p)));
		yield return new WaitForEndOfFrame();
		OnLoadLevelDataCompleted();
		CommonUI.HideProgressBar();
	}

	public override void StartGame() {
		base.StartGame();
		// Removes the previous level's objects first, so a restart does not leave them stacked
		// under the new ones.
		foreach (var o in Sources.Select(s => s.gameObject).Concat(Targets.Select(t => t.gameObject))) {
			Destroy(o);
		}
		Sources.Clear();
		Targets.Clear();
		Dragged = null;
		PlacedCount = 0;
		PlacementItem.gameObject.Hide();
		for (int i = 0; i < CurrentLevel.targets.Count; i++) {
			var target = Instantiate(TargetPrefab).GetComponent<PlacementGameTarget>();
			target.transform.SetParent(Game.transform.Find("Targets"), false);
			target.gameObject.Show(); // the scene keeps its templates inactive
			target.GetComponent<RectTransform>().anchoredPosition = CurrentLevel.targets[i];
			target.Game = this;
			target.Target = i;
			Targets.Add(target);
		}
		// Shuffles by sorting on a random key; otherwise the level's own order is used, and its
		// items are then changed in place.
		var items = Model.RandomCarousel ? CurrentLevel.items.OrderBy(item => Random.value).ToList() : CurrentLevel.items;
		Rect clip = Model.ScrollClippingRect;
		for (int i = 0; i < items.Count; i++) {
			var source = Instantiate(CarouselItemPrefab).GetComponent<PlacementGameSource>();
			source.transform.SetParent(Game.transform.Find("Carousel"), false);
			source.gameObject.Show();
			source.Game = this;
			source.Item = items[i];
			source.Item.Position = i;
			source.GetComponent<Image>().SetSprite(SpriteCache.Instance.GetFrameByName(items[i].Image));
			// Spreads the items evenly along the clip's longer side. With clip x 100, width 800,
			// height 100 and 4 items, the x values are 200, 400, 600 and 800, all at the clip's
			// middle height. A taller clip lists the items downwards from its top.
			source.GetComponent<RectTransform>().anchoredPosition = clip.width > clip.height
				? new Vector2(clip.x + (i + 0.5f) * clip.width / items.Count, clip.center.y)
				: new Vector2(clip.center.x, clip.yMax - (i + 0.5f) * clip.height / items.Count);
			Sources.Add(source);
		}
	}

	// Called by the carousel item a drag started on; picks it up when the press was on it.
	public void BeginDrag(PlacementGameSource source) {
		// Ignores a second drag, an item that is already placed (inactive), and a press outside
		// the item's frame area around its position.
		if (IsDragging || !source.gameObject.activeSelf || !AreaOf(source.Item, source.GetComponent<RectTransform>().anchoredPosition).Contains(PressPosition)) {
			return;
		}
		PickUp(source);
	}

	private void PickUp(PlacementGameSource source) {
		Dragged = source;
		source.gameObject.Hide();
		PlacementItem.SetSprite(SpriteCache.Instance.GetFrameByName(source.Item.Image));
		PlacementItem.gameObject.Show();
		SoundManager.Instance.PlayGameSound("select");
	}

	// Picks an item placed on the target up again.
	public void BeginDrag(PlacementGameTarget target) {
		// When the model sets CorrectPlacement, a placed item cannot be taken back.
		if (IsDragging || target.Item == null || Model.CorrectPlacement || !AreaOf(target.Item, target.GetComponent<RectTransform>().anchoredPosition).Contains(PressPosition)) {
			return;
		}
		// The placed item's carousel source is still hidden, and PickUp hides it again and reuses
		// it for the drag.
		var source = Sources.First(s => s.Item == target.Item);
		target.Item = null;
		target.GetComponent<Image>().sprite = null;
		PlacedCount--;
		PickUp(source);
	}

	public void EndDrag(PlacementGameTarget target) {
		Vector2 targetPos = target.GetComponent<RectTransform>().anchoredPosition;
		// A drop counts only when the pointer lies inside the dragged item's frame area centred on
		// the target.
		if (!IsDragging || !AreaOf(Dragged.Item, targetPos).Contains(PointerPosition())) {
			return;
		}
		var source = Dragged;
		// The item goes back to the carousel first, so a wrong drop leaves it there.
		DropDragged();
		if (target.Item != null || source.Item.Target != target.Target || !source.Item.Correct) {
			SoundManager.Instance.PlaySound((int)SoundEffectType.Alert_WrongAnswer, true);
			return;
		}
		target.Item = source.Item;
		target.GetComponent<Image>().SetSprite(SpriteCache.Instance.GetFrameByName(source.Item.Image));
		source.gameObject.SetActive(false);
		PlacedCount++;
		SoundManager.Instance.PlayGameSound("drop");
		// With EncourageRate 2 and three clips, placements 2, 4, 6 and 8 play clips 1, 2, 3 and
		// then 1 again.
		if (Model.vo_encourage.Count > 0 && PlacedCount % CurrentLevel.EncourageRate == 0) {
			PlayVO("vo_encourage" + ((PlacedCount / CurrentLevel.EncourageRate - 1) % Model.vo_encourage.Count + 1));
		}
		// The goal is the level's count of correct items, not the number of targets.
		if (PlacedCount == CurrentLevel.items.Count(item => item.Correct)) {
			SoundManager.Instance.PlayGameSound("done");
			ChildManager.CurrentChild.LogContent();
			StartCoroutine(GameOver());
		}
	}

	// The dragged item goes back to its place in the carousel.
	private void DropDragged() {
		Dragged.gameObject.Show();
		Dragged = null;
		PlacementItem.gameObject.Hide();
	}

	public void Update() {
		if (!IsDragging) {
			return;
		}
		// Once the button is up, an item that no target took goes back to the carousel.
		if (!Input.GetMouseButton(0)) {
			DropDragged();
			return;
		}
		PlacementItem.GetComponent<RectTransform>().anchoredPosition = PointerPosition();
	}

	/// <summary>
	/// The frame's size centred on center, or 100x100 when the frame is missing.
	/// </summary>
	private Rect AreaOf(GameCarouselItem item, Vector2 center) {
		return LayerGeometry.FrameArea(item.Image, center);
	}

	public void OnPointerDown(PointerEventData eventData) {
		PressPosition = GetComponent<RectTransform>().ToLayer(eventData.pressPosition);
	}

	// The pointer in the layer's coordinates.
	private Vector2 PointerPosition() {
		return GetComponent<RectTransform>().ToLayer(Input.mousePosition);
	}
}
