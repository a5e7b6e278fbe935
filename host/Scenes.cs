// The scene table: what each Unity scene held, built when SceneManager.LoadScene names it.
// Only the roots, their controller components and the children the code enumerates instead of
// finding; the engine stand-in makes the rest on demand (Transform.Find, GetComponent, null fields).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	static readonly Dictionary<string, Func<Transform>> table = new Dictionary<string, Func<Transform>> {
		{ "Splash", () => Add<SplashLayer>(Root("Loading")) },
		{ "Menu", Menu },
		{ "ParentsArea", ParentsArea },
		{ "SettingsAndHelp", () => Help(Settings(Add<SettingsAndHelp>(Root("SettingsAndHelp"))).Find("Help")) },
		{ "GameCatching", Game<CatchingGameLayer> },
		{ "GameWhackAMole", Game<WhackGameLayer> },
		{ "GameRubOut", Game<RubOutGameLayer> },
		{ "GameSequence", Game<SequenceGameLayer> },
		{ "GamePlacement", Placement },
		{ "GameSticker", Game<StickerGameLayer> },
	};

	// Builds the named scene; false for a scene with nothing to build (GameVideo: no layer in the code).
	// The scene's root is built inactive and then activated, so the Awakes run on the whole scene, parents first.
	public static bool Build(string name) {
		if (!table.TryGetValue(name, out var build)) return false;
		build().root.gameObject.SetActive(true);
		return true;
	}

	// The objects the code reaches as app-wide singletons (AppMonoSingleton: they survive scene loads).
	public static void CreateAppObjects() {
		new GameObject("PackManager").AddComponent<PackManager>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("AnalyticsTimer").AddComponent<AnalyticsTimer>();
		new GameObject("DeepLinkManager").AddComponent<DeepLinkManager>();
		var children = new GameObject("ChildManager").AddComponent<ChildManager>();
		// the avatar pictures the scene assigned (slot 0 is the camera's)
		for (int i = 0; i < 8; i++) {
			var sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
			sprite.name = "avatar" + i;
			children.imageSpriteList.Add(sprite);
		}
	}

	static Transform Root(string name) {
		var go = new GameObject(name);
		go.SetActive(false);
		return go.transform;
	}

	static Transform Add<T>(Transform t) where T : Component {
		return t.gameObject.AddComponent<T>().transform;
	}

	// The Menu scene: MenuController over its three screens; Profiles enumerates its four profile slots.
	// Its exit prompt and name Accept button start hidden, as the scene saved them; the name field calls Profiles as typed.
	static Transform Menu() {
		var menu = Add<MenuController>(Root("Menu"));
		for (int i = 0; i < 4; i++) {
			Add<ProfileEntry>(menu.Find("Profiles/Center/Profile" + i));
		}
		var profiles = menu.Find("Profiles").gameObject.AddComponent<Profiles>();
		profiles.exitPrompt.SetActive(false);
		profiles.transform.Find("Name/Accept").gameObject.SetActive(false); // shown once a name is typed
		profiles.profileNameInputField.onValueChanged.AddListener(profiles.InputFieldValueChanged);
		Add<Carousel>(menu.Find("PackMenu"));
		Add<PackAreaLayerController>(menu.Find("PackArea"));
		Switch(menu.Find("PackArea/Music"), SoundManager.Instance.IsBackgroundMusic(), profiles.ToggleBackgroundMusic);
		// the pack area's scroll view fills the screen from its left edge, where its items' row starts
		var scroll = (RectTransform)menu.Find("PackArea/Carousel/ScrollView");
		scroll.sizeDelta = new Vector2(1136, 640);
		scroll.pivot = new Vector2(0, 0.5f);
		scroll.position = new Vector2(0, 320);
		scroll.GetComponent<ScrollRect>().content = (RectTransform)scroll.Find("Container");
		return menu;
	}

	// The parents' area: its pages under ParentsArea (ParentsShopCarousel looks for it as the root's first child).
	static Transform ParentsArea() {
		var t = Add<ParentsAreaLayer>(Root("Canvas").Find("ParentsArea"));
		Add<ParentsAreaPinLayer>(t.Find("Pin"));
		var shop = t.Find("Shop/ShopCarousel").gameObject.AddComponent<ParentsShopCarousel>();
		Set(t.Find("Shop/MyPacks").gameObject.AddComponent<ParentsMyPackCarousel>(), "ParentsShopCarousel", shop);
		var details = t.Find("Details").gameObject.AddComponent<ParentsPackDetailsLayer>();
		Set(details, "ParentsAreaLayer", t.GetComponent<ParentsAreaLayer>());
		Set(details, "Prompt", t.Find("MessagePrompt").GetComponent<MessagePrompt>());
		details.BuyView.gameObject.SetActive(false); // pop-ups, shown when needed
		details.RateThisAppView.gameObject.SetActive(false);
		Help(t.Find("Help"));
		return Settings(t);
	}

	// The Settings page of the scene: its Music and VoiceOver switches, calling SoundManager when turned.
	static Transform Settings(Transform scene) {
		Switch(scene.Find("Settings/Music"), SoundManager.Instance.IsBackgroundMusic(), SoundManager.Instance.ToggleBackgroundMusic);
		Switch(scene.Find("Settings/VoiceOver"), SoundManager.Instance.IsAudioCommentOn(), SoundManager.Instance.ToggleVoiceOver);
		return scene;
	}

	// A toggle showing the saved value, as the scene's saved state would; the listener comes after, so building it calls nothing.
	static void Switch(Transform t, bool saved, UnityEngine.Events.UnityAction<bool> turned) {
		var toggle = t.GetComponent<Toggle>();
		toggle.isOn = saved;
		toggle.onValueChanged.AddListener(turned);
	}

	// The help page: the tabs HelpController enumerates, the first one its default toggle; its exit prompt hidden.
	static Transform Help(Transform page) {
		foreach (var tab in new[] { "FAQs", "About", "TOS", "PP", "CS", "DJ" }) {
			Add<Toggle>(page.Find("Tabs/" + tab));
		}
		Set(page.gameObject.AddComponent<HelpController>(), "toggle", page.Find("Tabs/FAQs").GetComponent<Toggle>());
		page.Find("exitPrompt").gameObject.SetActive(false);
		return page;
	}

	// A game scene: the game layer (its CommonUI, Splash, Game and EndBoard are made as its children), filling the
	// 1136x640 screen so a screen point is the same point of the layer; the well-done badge and progress bar start hidden.
	static Transform Game<T>() where T : ContentLayer {
		var layer = (RectTransform)Add<T>(Root("Canvas").Find(typeof(T).Name));
		layer.sizeDelta = new Vector2(1136, 640);
		layer.pivot = Vector2.zero; // its children stand at their layer points (as anchored to its bottom-left corner)
		layer.Find("CommonUI/WellDone").gameObject.SetActive(false);
		layer.Find("CommonUI/ProgressBar").gameObject.SetActive(false);
		var score = layer.GetComponent<T>().CommonUI.Score; // the score label the scene gave it
		score.scoreLabels.Add(score.transform.Find("Label").gameObject.AddComponent<Text>());
		return layer;
	}

	// The placement game: its carousel item and target templates are kept inactive, their scripts pointing at the layer.
	static Transform Placement() {
		var layer = Game<PlacementGameLayer>().GetComponent<PlacementGameLayer>();
		foreach (var template in new[] { layer.CarouselItemPrefab, layer.TargetPrefab }) {
			template.SetActive(false);
		}
		Set(layer.CarouselItemPrefab.AddComponent<PlacementGameSource>(), "Game", layer);
		Set(layer.TargetPrefab.AddComponent<PlacementGameTarget>(), "Game", layer);
		return layer.transform;
	}

	// Wires a field the scene set to another object of the scene, dropping the blank placeholder made for it.
	static void Set(Component c, string field, Component value) {
		var f = c.GetType().GetField(field);
		var old = f.GetValue(c) as Component;
		f.SetValue(c, value);
		if (old != null && old.transform.parent == c.transform) {
			UnityEngine.Object.DestroyImmediate(old.gameObject);
		}
	}
}
