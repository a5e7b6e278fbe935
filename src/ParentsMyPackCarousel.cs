/*
 * Lists the packs the player has bought, read from the comma-separated "packsPurchased"
 * PlayerPrefs entry, as a vertical scroll list of banner buttons. It is rebuilt each time the
 * object is enabled and after purchases are restored. The list is empty while offline. Each item's
 * label depends on whether the pack is installed or has an update. Clicking an item passes that
 * pack's bundle to the ParentsAreaLayer two levels up. The content height is resized to the item
 * count so the restore button sits below the last item.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using SmartLocalization;

public class ParentsMyPackCarousel : MonoBehaviour
{
	public GameObject CarouselItem;
    public ParentsShopCarousel ParentsShopCarousel;

	const float SPACE = 20f;
    /// <summary>
    /// Pack ids in display order; a click index from CreateCarouselItem points into this list, so
    /// the list must match the built items.
    /// </summary>
    List<string> ShopItems = new List<string>();

	void OnEnable()
	{
        Init();
	}

    private void Init()
    {
        BuildItems();
    }

	private void BuildItems()
	{
        SceneMonoSingleton<PackManager>.Instance.RemoveDuplicatePackIDs();
        
        ShopItems = new List<string>();
        
        if (ParentsAreaLayer.CheckInternetConnected())
        {
            string[] itemsPurchasedStr = PlayerPrefs.GetString("packsPurchased").Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string packId in itemsPurchasedStr)
            {
                // The first id is always added. After that, installed ids go to the end and
                // missing ones to the front. For example, with "a,b,c" where b is not installed,
                // the order becomes b, a, c.
                if (ShopItems.Count == 0)
                {
                    ShopItems.Add(packId);
                }
                else if (IsInstalled(packId))
                {
                    ShopItems.Add(packId);
                }
                else
                {
                    ShopItems.Insert(0, packId);
                }
            }
        }
        
        BuildScrollViewForAvailable();
	}
	
    public bool IsInstalled(string packId)
    {
        Pack packFound = CoreData.Packs.FirstOrDefault(p => p.packId == packId);
        return packFound != null;
    }

	private void BuildScrollViewForAvailable()
	{
		GameObject parent = transform.Find("Container/ScrollView/Content/ItemsContainer").gameObject;

		foreach (Transform child in parent.transform)
		{
			// Destroy takes effect at the end of the frame, and the new items are created after
			// the old ones are queued for removal.
			Destroy(child.gameObject);
		}
		
		int index = 0;
		foreach (string packId in ShopItems)
		{
            Pack pack = CoreData.Packs.FirstOrDefault(p => p.packId == packId);
            if (pack == null)
            {
                // A pack that is not installed gets a placeholder holding only its id, enough to
                // load its banner and show the install label.
                pack = new Pack();
                pack.packId = packId;
            }
			CreateCarouselItem(parent, pack, index);
			index++;
		}
		
		UpdateCarouselContentHeight();
	}
	
	private void UpdateCarouselContentHeight()
	{
		GameObject content = transform.Find("Container/ScrollView/Content").gameObject;
		RectTransform contentRect = content.GetComponent<RectTransform>();
		
		GameObject itemsContainer = content.transform.Find("ItemsContainer").gameObject;
		GridLayoutGroup layoutGroup = itemsContainer.GetComponent<GridLayoutGroup>();
		
		GameObject buttonRestore = content.transform.Find("RestorePurchasesButton").gameObject;
		RectTransform buttonRestoreRect = buttonRestore.GetComponent<RectTransform>();
		
		// For example, a 200 cell height, 10 spacing and 3 items give 210 * 3 + 20 = 650. With an
		// 80-high restore button the content is 730 high, and the button is placed at y = -650.
		float itemsHeight = (layoutGroup.cellSize.y + layoutGroup.spacing.y) * ShopItems.Count + SPACE;
		float contentHeight = itemsHeight + buttonRestoreRect.sizeDelta.y;

		contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, contentHeight);
		buttonRestoreRect.anchoredPosition = new Vector2(buttonRestoreRect.anchoredPosition.x, -itemsHeight);
	}
	
	private void CreateCarouselItem(GameObject parent, Pack pack, int index)
	{
		GameObject item = Instantiate(CarouselItem);
		Image itemObjectImage = item.transform.Find("Banner").GetComponent<Image>();

		// Passing false keeps the prefab's local layout instead of its world position under the
		// grid.
		item.transform.SetParent(parent.transform, false);

        // Check for pack image
        Sprite packImage = SceneMonoSingleton<PackManager>.Instance.GetImageForImageName(pack.packId, "shopBannerSmall.jpg");
        if (packImage == null)
        {
            DownloadImageForPackItem(pack.packId, itemObjectImage);
        }
        else
        {
            itemObjectImage.sprite = packImage;
        }

        string buttonText = LanguageManager.Instance.GetTextValue("T_parentsManage");
        // The install label takes precedence over update, and manage is shown only for an
        // installed pack with no update.
        if (!IsInstalled(pack.packId))
        {
            buttonText = LanguageManager.Instance.GetTextValue("T_parentsInstall2");
        }
        else if (pack.hasUpdate)
        {
            buttonText = LanguageManager.Instance.GetTextValue("T_parentsUpdate");
        }
		
		item.transform.Find("Button/Text").GetComponent<Text>().text = buttonText;
		
		AddListener(item.GetComponent<Button>(), index);
	}

    void DownloadImageForPackItem(string packId, Image itemObjectImage)
    {
        System.Collections.IEnumerator coroutine = AssetsServer.Default.GetImageFromPack(packId, "shopBannerSmall.jpg", delegate(Sprite image)
        {
            itemObjectImage.sprite = image;
        });
        
        StartCoroutine(coroutine);
    }
	
	private void AddListener(Button b, int index)
	{
		// Each listener captures its own index, which maps back to ShopItems when clicked.
		b.onClick.AddListener(() => { ClickListener(index); });
	}

	public void ClickListener(int index)
	{
        // The ParentsAreaLayer is expected on the grandparent of this carousel.
        ParentsAreaLayer pal = transform.parent.parent.GetComponent<ParentsAreaLayer>();
        string packId = this.ShopItems[index];
        pal.OnMyPackSelected(SceneMonoSingleton<PackManager>.Instance.GetBundleForPack(packId));
	}

    public void RestorePurchases()
    {
        Dictionary<string, object> dataDetails = new Dictionary<string, object>();
        dataDetails.Add("button_pressed", "restore_purchases");
        dataDetails.Add("from_location", "store");
        dataDetails.Add("to_location", string.Empty);
        Disney.DMOAnalytics.DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dataDetails);

        SceneMonoSingleton<PackManager>.Instance.RestorePurchases(PackManagerDelegateRestorePurchasesCompleted, PackManagerDelegateRestorePurchaseError);
    }

    public void PackManagerDelegateRestorePurchaseError()
    {
        Debug.Log("Error");
    }

    public void PackManagerDelegateRestorePurchasesCompleted()
    {
        // Restored purchases change the PlayerPrefs list, so both this list and the shop carousel
        // are rebuilt. On error, only a log line is written.
        BuildItems();
        ParentsShopCarousel.Refresh();
    }
}
