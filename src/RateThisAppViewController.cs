/*
 * Decides whether to prompt for an app rating and switches among three prompt panels. Two
 * PlayerPrefs values gate the prompt: a flag set once the store page is opened, and a stored
 * timestamp whose age must reach the snooze period. CanShowRateThisApp checks both, and Show
 * displays the panel chosen by a Pages value.
 */
using UnityEngine;

public class RateThisAppViewController : MonoBehaviour
{
    public enum Pages {
        EnjoyinDJPView,
        SorryToHearView,
        RateThisAppView,
    }

    public GameObject EnjoyinDJPView;
    public GameObject SorryToHearView;
    public GameObject RateThisApp;

    /// <summary>
    /// Minimum gap between prompts, in hours; 1440 hours is 60 days.
    /// </summary>
    private const int SNOOZE_HOURS = 1440;

    /// <summary>
    /// Expected to hold a DateTime in ToBinary form as a decimal string, since CanShowRateThisApp
    /// reads it back with DateTime.FromBinary.
    /// </summary>
    public string LastTimeRateThisAppWasShown
    {
        get { return PlayerPrefs.GetString("RateThisAppTime"); }
        set { PlayerPrefs.SetString("RateThisAppTime", value); }
    }

    public static bool AppWasRated
    {
        get { return PlayerPrefs.GetInt("AppWasRated") == 1; }
        set { PlayerPrefs.SetInt("AppWasRated", value ? 1 : 0); }
    }

    /// <summary>
    /// Returns false once rated, or while the stored time is under 1440 hours old. For example, 30
    /// days ago is 720 hours, so the result is false. A missing or unparsable value leaves 0 and
    /// counts as never shown.
    /// </summary>
    public bool CanShowRateThisApp()
    {
        if (AppWasRated) {
            return false;
        }

        System.DateTime now = System.DateTime.Now;

        long lastTimeRateThisAppWasShown = 0;
        try
        {
            if (!string.IsNullOrEmpty(LastTimeRateThisAppWasShown))
            {
                lastTimeRateThisAppWasShown = System.Convert.ToInt64(LastTimeRateThisAppWasShown);
            }
        }
        catch (System.Exception)
        {
        }

        if (lastTimeRateThisAppWasShown != 0)
        {
            System.DateTime lastTime = System.DateTime.FromBinary(lastTimeRateThisAppWasShown);

            if (now.Subtract(lastTime).TotalHours < SNOOZE_HOURS)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Sets the rated flag before opening the store URL, so CanShowRateThisApp returns false from
    /// then on.
    /// </summary>
    public void ShowRateThisApp()
    {
        AppWasRated = true;
        Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.kidsplayapp");
    }

    /// <summary>
    /// Shows this object and passes true only to the child panel matching page, hiding the other
    /// two.
    /// </summary>
    public void Show(Pages page)
    {
        gameObject.Show();
        EnjoyinDJPView.SetIsVisible(page == Pages.EnjoyinDJPView);
        SorryToHearView.SetIsVisible(page == Pages.SorryToHearView);
        RateThisApp.SetIsVisible(page == Pages.RateThisAppView);
    }

    public void Hide() {
        gameObject.Hide();
    }
}
