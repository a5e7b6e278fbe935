/*
 * Runs the sticker book. StartGame places one object for each owned sticker, either at its saved
 * spot or in a row of tray slots. The drag handlers move the topmost sticker under the finger, and
 * dropping a sticker off the board sends it back to its slot. The tick button saves the name and
 * position of each sticker on the board.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SpriteLib;

public class StickerGameLayer : ContentLayer, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public GameObject StickerPrefab;

	private List<GameObject> Stickers = new List<GameObject>();
	/// <summary>
	/// The tray slot of each sticker object, which is where a drop off the board returns it.
	/// </summary>
	private Dictionary<GameObject, Vector2> TrayPositions = new Dictionary<GameObject, Vector2>();
	private GameObject Dragged;
	/// <summary>
	/// Offset from the finger to the sticker's anchor, kept so that the sticker does not jump under
	/// the finger.
	/// </summary>
	private Vector2 DragOffset;

	private StickerGame StickerModel { get { return (StickerGame)Model; } }

	public override void Init() {
		base.Init();
		ShowSplash();
		StartCoroutine(SoundManager.Instance.StreamBackgroundMusicFromFile(Model.Music));
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_intro", Model.vo_intro, 1));
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_help", Model.vo_help, 1));
	}

	private void OnDestroy() {
		if (SoundManager.HasInstance) {
			SoundManager.Instance.StopStreamBackgroundMusic();
			SoundManager.Instance.UnloadGameSounds();
		}
	}

	// The book has one page: load it (background and stickers.plist), which then starts the game.
	public override void Intro() {
		ContentState = ContentStateTypes.Intro;
		SelectLevel(0);
	}

	protected override void LoadLevelData() {
		base.LoadLevelData();
		StartCoroutine(LoadLevelDataCor());
	}

	private IEnumerator LoadLevelDataCor() {
		yield return StartCoroutine(LoadLevelDataBaseCor(p => CommonUI.ShowProgressBar(p)));
		OnLoadLevelDataCompleted();
		CommonUI.HideProgressBar();
	}

	public override void StartGame() {
		base.StartGame();
		// Clears the stickers of any earlier start before rebuilding from the child's data.
		foreach (var go in Stickers) {
			Destroy(go);
		}
		Stickers.Clear();
		TrayPositions.Clear();
		Child child = ChildManager.CurrentChild;
		child.LoadOwnedStickers();
		List<string> placed = child.LoadPlacedStickers();
		int slot = 0;
		foreach (Sticker sticker in child.Stickers) {
			var go = Instantiate(StickerPrefab);
			go.name = sticker.Image;
			go.transform.SetParent(Game.transform.Find("Board"), false);
			go.GetComponent<UnityEngine.UI.Image>().SetSprite(SpriteCache.Instance.GetFrameByName(sticker.Image));
			// Each owned sticker takes the next slot: with a gap of 100, the third sticker sits
			// 200 to the right of TrayPosition.
			TrayPositions[go] = StickerModel.TrayPosition + new Vector2(slot++ * StickerModel.TrayGap, 0);
			// Saved entries are "image;x;y". The first entry with three parts and this image is
			// used, and the invariant culture makes saves read the same in any locale.
			string[] saved = placed.Select(p => p.Split(';')).FirstOrDefault(p => p.Length == 3 && p[0] == sticker.Image);
			go.GetComponent<RectTransform>().anchoredPosition = saved == null ? TrayPositions[go]
				: new Vector2(float.Parse(saved[1], CultureInfo.InvariantCulture), float.Parse(saved[2], CultureInfo.InvariantCulture));
			Stickers.Add(go);
		}
	}

	public void OnBeginDrag(PointerEventData eventData) {
		Vector2 point = ToLayer(eventData.pressPosition);
		// the topmost sticker under the finger
		Dragged = Stickers.LastOrDefault(go => AreaOf(go).Contains(point));
		if (Dragged != null) {
			// Brings the dragged sticker to the front of the board.
			Dragged.transform.SetAsLastSibling();
			DragOffset = Dragged.GetComponent<RectTransform>().anchoredPosition - point;
		}
	}

	public void OnDrag(PointerEventData eventData) {
		if (Dragged != null) {
			Dragged.GetComponent<RectTransform>().anchoredPosition = ToLayer(eventData.position) + DragOffset;
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (Dragged == null) {
			return;
		}
		var rect = Dragged.GetComponent<RectTransform>();
		rect.anchoredPosition = ToLayer(eventData.position) + DragOffset;
		// Only the anchor point is tested, so a sticker that hangs partly off the board still
		// stays.
		if (!StickerModel.Board.Contains(rect.anchoredPosition)) {
			rect.anchoredPosition = TrayPositions[Dragged];
		}
		Dragged = null;
		CommonUI.IsTickButtonVisible = true;
	}

	protected override void OnTickPressed() {
		// Stickers in the tray are not saved, so they start in their slot next time.
		ChildManager.CurrentChild.SavePlacedStickers(Stickers
			.Select(go => new { go.name, pos = go.GetComponent<RectTransform>().anchoredPosition })
			.Where(s => StickerModel.Board.Contains(s.pos))
			.Select(s => string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", s.name, s.pos.x, s.pos.y)).ToList());
	}

	private Rect AreaOf(GameObject sticker) {
		return LayerGeometry.FrameArea(sticker.name, sticker.GetComponent<RectTransform>().anchoredPosition);
	}

	private Vector2 ToLayer(Vector2 screenPoint) {
		return GetComponent<RectTransform>().ToLayer(screenPoint);
	}
}
