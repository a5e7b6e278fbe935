/*
 * When it awakes, sets its Settings and Help children visible from static flags, so callers set
 * the flags before the scene loads. Escape, which Unity also raises for the Android back button,
 * loads the Menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsAndHelp : MonoBehaviour
{
    public static bool IsHelpVisible;
    public static bool IsSettingsVisible;

    public void Awake()
    {
        transform.Find ("Settings").gameObject.SetIsVisible(IsSettingsVisible);
        transform.Find ("Help").gameObject.SetIsVisible(IsHelpVisible);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackPressed();
        }
    }

    public void OnBackPressed()
    {
        SceneManager.LoadScene("Menu");
    }
}
