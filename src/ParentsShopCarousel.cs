/*
 * Builds the parents shop list of bundles each time the object is enabled. Without internet it
 * shows a prompt that can return to the Menu scene; otherwise it requests products, and the
 * completion callback drops bundles without a price, sets noConnection if any were dropped, and
 * lays out one clickable item per remaining bundle. If noConnection is set after layout, a second
 * prompt offers to leave or retry the request. A click passes the bundle at that position to the
 * ParentsAreaLayer two levels up.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;

public class ParentsShopCarousel : MonoBehaviour
{
	public GameObject CarouselItem;
	List<Bundle> ShopItems = new List<Bundle>();
	private MessagePrompt Prompt;
	public Transform sceneRoot;
	/// <summary>
	/// Set by a failed connectivity check or by any unpriced bundle; when set at completion the
	/// list is emptied, and after layout it triggers the retry prompt.
	/// </summary>
	private bool noConnection;

	void OnEnable()
	{
		Init();
	}

	private void Init()
	{
		noConnection = false;

		if (!ParentsAreaLayer.CheckInternetConnected())
		{
			Debug.Log("ParentsShopCarousel Init failed" + noConnection);
			noConnection = true;
			StartCoroutine(NoInternetConnectionPrompt());
		}
		else
		{
			ShopManager.Instance.RetrieveProducts(OnRetrieveProductsCompleted, OnRetrieveProductsFailed);
		}
	}

	private void OnRetrieveProductsFailed(string errorMessage)
	{
		Debug.Log("RetrieveProducts failed" + errorMessage);
		transform.Find ("ErrorLabel").GetComponent<UnityEngine.UI.Text>().text = LanguageManager.Instance.GetTextValue("T_Error");
		transform.Find("MoreContentComingSoon").gameObject.SetIsVisible(false);
	}

	private void OnRetrieveProductsCompleted()
	{
		Debug.Log("RetrieveProducts completed");
		if (noConnection)
		{
			ShopItems = new List<Bundle>();
		}
		else
		{
			ShopItems = ShopManager.Instance.ShopItems;
		}

		// Unpriced bundles are gathered into a separate list first, so removing them from
		// ShopItems does not disturb an open enumeration.
		List<Bundle> unpriced = ShopItems.Where(b=>b.price == null).ToList();
		if (unpriced.Count > 0)
		{
			noConnection = true;
		}
		foreach (Bundle b in unpriced)
		{
			ShopItems.Remove(b);
		}

		PopulateCarousel();
	}

	public void Refresh()
	{
		PopulateCarousel();
	}

	private IEnumerator NoInternetConnectionPrompt() {
		LanguageManager lm = LanguageManager.Instance;

		// The prompt is found under the first child of the scene root; when no MessagePrompt
		// component is there, nothing is shown.
		Prompt = transform.root.GetChild(0).Find("MessagePrompt").GetComponent<MessagePrompt>();
		
		if (Prompt != null) {
			string message = lm.GetTextValue("T_NoInternet");
			yield return StartCoroutine(Prompt.Show( message, lm.GetTextValue("T_iapOK")));
			if(Prompt.ButtonPressed == MessagePrompt.Buttons.Middle) {
				SceneManager.LoadScene("Menu");
			}
		}
	}
	
	private IEnumerator CheckInternetConnectivity() {
		LanguageManager lm = LanguageManager.Instance;

		Prompt = transform.root.GetChild(0).Find("MessagePrompt").GetComponent<MessagePrompt>();

		if (Prompt != null) {
			string message = lm.GetTextValue("T_NoInternet");
			yield return StartCoroutine(Prompt.Show( message, lm.GetTextValue("T_parentsAboutToLeaveAppCancelButton"), lm.GetTextValue("T_shopViewRetryButton")));
			// Left is the cancel button and returns to the Menu scene; any other button retries by
			// checking connectivity again, clearing HasRetrievedProducts and requesting products
			// anew.
			if(Prompt.ButtonPressed == MessagePrompt.Buttons.Left) {
				SceneManager.LoadScene("Menu");
			} else {
				//Retry
				noConnection = false;

				if (!ParentsAreaLayer.CheckInternetConnected())
				{
					noConnection = true;
				}

				ShopManager.Instance.HasRetrievedProducts = false;
				ShopManager.Instance.RetrieveProducts(OnRetrieveProductsCompleted, OnRetrieveProductsFailed);
			}
		}
	}

	void PopulateCarousel() {
		float height = 0f;
		float top = 0f;
		GameObject ScrollContainer = transform.Find("Container/ScrollView/Content").gameObject;

		// Destroy takes effect at the end of the frame, so destroying children inside this foreach
		// leaves the iteration intact.
		foreach(Transform child in ScrollContainer.transform) {
			Destroy(child.gameObject);
		}

		RectTransform rt = (RectTransform)ScrollContainer.transform;
		int i = 0;
		foreach(Bundle item in ShopItems) {
			GameObject instance = Instantiate(CarouselItem);
			instance.transform.SetParent(ScrollContainer.transform,false);

			RectTransform trans = instance.GetComponent<RectTransform>();
			// Same stacking as the details page: 300-high items are centred at -160 then -480, top
			// ends at -640 and the content is 640 high.
			height = (trans.sizeDelta.y + 20f)/ 2;

			Vector2 pos = trans.anchoredPosition;
			pos.x = 0f;
			pos.y = top - height;
			top -= trans.sizeDelta.y + 20f;
		
			trans.anchoredPosition = pos;

			rt.sizeDelta = new Vector2(0f, -top);

			Vector2 newPos = rt.position;
			newPos.y = top/2f;
			rt.position = newPos;

			instance.transform.Find("ShopBanner").GetComponent<UnityEngine.UI.Image>().sprite = item.shopBannerSprite;
			instance.transform.Find("ShopDescription").GetComponent<UnityEngine.UI.Text>().text = item.description;
			instance.transform.Find("More").Find("Image").Find("Price").GetComponent<UnityEngine.UI.Text>().text = item.price;
			// The index is passed by value into AddListener, so each button's lambda keeps its own
			// position in ShopItems.
			AddListener(instance.transform.Find("Frame").GetComponent<UnityEngine.UI.Button>(), i);
			i++;
		}

		if (noConnection)
		{
			transform.Find("MoreContentComingSoon").gameObject.SetIsVisible(false);
			StartCoroutine(CheckInternetConnectivity());
		}
		else
		{
			// The coming-soon label shows only when no priced bundle remains and there was no
			// connection problem.
			transform.Find("MoreContentComingSoon").gameObject.SetIsVisible(ShopItems.Count == 0);
		}
	}
	
	void AddListener(UnityEngine.UI.Button b, int index) {
		b.onClick.AddListener(() => ClickListener(index));
	}
	
	public void ClickListener(int index)
	{
		ParentsAreaLayer al = transform.parent.parent.GetComponent<ParentsAreaLayer>();
		al.OnPackSelected(ShopItems[index]);
	}
}
