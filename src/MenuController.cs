using UnityEngine;
using System.Collections;

public class MenuController : SceneMonoSingleton<MenuController>
{
	public enum Screen
	{
		Profiles,
		PackMenu,
		PackArea,
	}

	// Screen the Menu scene opens on; a game or the parents' area sets PackArea before loading Menu.
	public static Screen NextScreen = Screen.Profiles;

	private GameObject profiles;
	private GameObject packMenu;
	private GameObject packArea;
	private bool profilesShown;
	private bool packAreaShown;

	protected override void Awake()
	{
		base.Awake();
		profiles = transform.Find("Profiles").gameObject;
		packMenu = transform.Find("PackMenu").gameObject;
		packArea = transform.Find("PackArea").gameObject;
		Show(NextScreen);
		NextScreen = Screen.Profiles;
	}

	public void ChangeScreenTo(Screen screen)
	{
		bool profilesStarted = profilesShown;
		bool packAreaStarted = packAreaShown;
		Show(screen);

		if (screen == Screen.Profiles)
		{
			Profiles.Instance.ChangeState(Profiles.State.SelectProfile);
		}
		else if (screen == Screen.PackMenu && !profilesStarted)
		{
			StartCoroutine(SelectPackAfterProfilesStart());
		}
		else if (screen == Screen.PackArea)
		{
			AnalyticsTimer.Instance.StartTimePack();
			if (packAreaStarted)
			{
				// the pack area loads its pack in Start the first time only
				PackAreaLayerController.Instance.LoadPack(ChildManager.CurrentChild.CurrentPack);
			}
		}
	}

	// Back from a pack area the scene opened on: Profiles starts now on its profile state; move it to the pack menu's.
	private IEnumerator SelectPackAfterProfilesStart()
	{
		yield return null;
		Profiles.Instance.ChangeState(Profiles.State.SelectPack);
	}

	private void Show(Screen screen)
	{
		profiles.SetActive(screen != Screen.PackArea);
		packMenu.SetActive(screen == Screen.PackMenu);
		packArea.SetActive(screen == Screen.PackArea);
		profilesShown |= screen != Screen.PackArea;
		packAreaShown |= screen == Screen.PackArea;
	}
}
