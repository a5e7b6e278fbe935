/*
 * Keeps the current score and writes it into every linked text label. It also shows or hides its
 * object and loads a background image from disk.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScoreController : MonoBehaviour {
    public List<Text> scoreLabels;
    private int currentScore = 0;
    public int CurrentScore { get { return currentScore; } }

    void Awake () {
        currentScore = 0;
    }

    public void Show()
    {
        gameObject.Show();
    }

    public void Hide()
    {
        gameObject.Hide();
    }

    /// <summary>
    /// Disables the Background child when the loaded texture comes back as RGB24; otherwise it
    /// applies the texture at its native pixel size.
    /// </summary>
    public void LoadBackgroundImage(string path)
    {
        Image backgroundImage = transform.Find("Background").GetComponent<Image>();
        Texture2D texture = TextureUtils.LoadTextureFromDisk(path, false);

        if (texture.format != TextureFormat.RGB24)
        {
            backgroundImage.SetTexture(texture);
            backgroundImage.SetNativeSize();
        }
        else
        {
            backgroundImage.gameObject.SetActive(false); // if texture does not exist when loading image, it is created with RGB24 TextureFormat...
        }
    }

    /// <summary>
    /// Stores the score first so CurrentScore matches the labels; for example, 42 shows as "42" on
    /// each label.
    /// </summary>
    public void SetScore(int score) {
        currentScore = score;

        foreach (Text scoreLabel in scoreLabels)
        {
            scoreLabel.text = string.Format("{0}", score);
        }
    }
}
