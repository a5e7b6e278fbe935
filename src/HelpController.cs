/*
 * Drives a tabbed help panel whose tab texts and bodies come from CoreData.HelpCopy. Start wires
 * each Toggle under "Tabs" to ValueChangedListener with its position among the toggles. That index
 * picks what the tab does. Tabs 0 and 1 fill the text panel, and later tabs flip an exit prompt
 * and pass it a link. Turning a tab off only recolours its label. After any tab is turned on, the
 * text area is resized to fit the new copy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class HelpController : MonoBehaviour
{
    public GameObject exitPrompt;
    public GameObject unityLogo;
    public Text panelText;
    public Text panelTitle;
    private Color32 blue = new Color32(0, 57, 83, 255);
    public Toggle toggle;

    // Use this for initialization
    void Start()
    {
        // i counts only children that carry a Toggle, so the indices match the switch cases in
        // ValueChangedListener only if the tab order does.
        int i = 0;
        foreach (Transform button in transform.Find("Tabs"))
        {
            Toggle toggle = button.GetComponent<Toggle>();
            if (toggle != null)
            {
                AddListener(toggle, i);
                // Every tab after the first starts with a white label; the selected tab gets the
                // blue colour in ValueChangedListener.
                if (i > 0)
                {
                    button.Find("Label").GetComponent<Text>().color = Color.white;
                }
                i++;
            }
        }

        transform.Find("Tabs/FAQs/Label").GetComponent<Text>().text = CoreData.HelpCopy.faqTitle;
        transform.Find("Tabs/About/Label").GetComponent<Text>().text = CoreData.HelpCopy.customerServiceTitle;
        transform.Find("Tabs/TOS/Label").GetComponent<Text>().text = CoreData.HelpCopy.termsAndConditionsTitle;
        transform.Find("Tabs/PP/Label").GetComponent<Text>().text = CoreData.HelpCopy.privacyPolicyTitle;
        transform.Find("Tabs/CS/Label").GetComponent<Text>().text = CoreData.HelpCopy.customerSupportTitle;
        transform.Find("Tabs/DJ/Label").GetComponent<Text>().text = CoreData.HelpCopy.djWebsiteTitle;
    }

    void AdjustContentHeight()
    {
        var content = panelText.transform.parent.GetComponent<RectTransform>();
        var text = panelText.gameObject.GetComponent<RectTransform>();
        // The text and its scroll content get the text's preferred height plus 50 of padding. For
        // example, a preferred height of 800 gives 850. The content is then moved back to the top.
        float height = panelText.preferredHeight + 50;
        text.sizeDelta = new Vector2(text.sizeDelta.x, height);
        content.sizeDelta = new Vector2(content.sizeDelta.x, height);
        content.anchoredPosition = new Vector2(text.anchoredPosition.x, 0);
    }
    /// <summary>
    /// On the first enable, Start has not yet added the listeners. Also, setting isOn to a value it
    /// already has raises no event. The explicit call makes sure the first tab's content is shown
    /// in both cases.
    /// </summary>
    void OnEnable()
    {
        toggle.isOn = true;
        ValueChangedListener(toggle, 0);
    }
    void AddListener(Toggle t, int index)
    {
        // The lambda captures t and index, so each toggle reports its own position.
        t.onValueChanged.AddListener(delegate (bool isOn)
        {
            ValueChangedListener(t, index);
        });
    }

    public void ValueChangedListener(Toggle t, int index)
    {
        if (t.isOn)
        {
            switch (index)
            {
                case 0:
                    //FAQS tab in content control file
                    panelText.text = CoreData.HelpCopy.faqBody.Replace("®", string.Empty);
                    panelTitle.text = CoreData.HelpCopy.faqTitle;
                    t.transform.Find("Label").GetComponent<Text>().color = blue;
                    unityLogo.SetIsVisible(false);
                    break;
                case 1:
                
                    // Reads the version name through a static Java method on an Android plugin
                    // class and disposes the class handle right after. This tab relies on the
                    // Android runtime.
                    AndroidJavaClass jc = new AndroidJavaClass("com.disney.disneyjuniorplay.plugins.DJPMainActivity");
                    string versionName = jc.CallStatic<string>("getVersionName");
                    jc.Dispose();
					// Swaps the version name into the customer service copy in place of a fixed
					// version string. A second text replacement is then applied.
					panelText.text = CoreData.HelpCopy.customerServiceBody.Replace("1.3", versionName);
					panelText.text = panelText.text.Replace("4.x.", "5.x.");

                    panelTitle.text = CoreData.HelpCopy.customerServiceTitle;
                    t.transform.Find("Label").GetComponent<Text>().color = blue;
                    unityLogo.SetIsVisible(true);
                    break;
                case 2:
                    // Each activation flips the prompt between shown and hidden, then gives it the
                    // URL held in the matching HelpCopy body.
                    exitPrompt.SetActive((exitPrompt.activeInHierarchy) ? false : true);
                    exitPrompt.GetComponent<ExitPrompt>().SetURL(CoreData.HelpCopy.termsAndConditionsBody);
                    unityLogo.SetIsVisible(false);
                    break;
                case 3:
                    exitPrompt.SetActive((exitPrompt.activeInHierarchy) ? false : true);
                    exitPrompt.GetComponent<ExitPrompt>().SetURL(CoreData.HelpCopy.privacyPolicyBody);
                    unityLogo.SetIsVisible(false);
                    break;
                case 4:
                    exitPrompt.SetActive((exitPrompt.activeInHierarchy) ? false : true);
                    exitPrompt.GetComponent<ExitPrompt>().SetURL(CoreData.HelpCopy.customerSupportBody);
                    unityLogo.SetIsVisible(false);
                    break;
                case 5:
                    exitPrompt.SetActive((exitPrompt.activeInHierarchy) ? false : true);
                    exitPrompt.GetComponent<ExitPrompt>().SetURL(CoreData.HelpCopy.djWebsiteBody);
                    unityLogo.SetIsVisible(false);
                    break;
                default:
                    break;
            }
            AdjustContentHeight();
        }
        else
        {
            t.transform.Find("Label").GetComponent<Text>().color = Color.white;
        }
    }
}
