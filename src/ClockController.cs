/*
 * Runs a sprite animation as a clock. LoadFrames must run first, because it registers the 60-frame
 * animation named "default". StartFrom then plays that animation from a chosen frame, and IsPaused
 * passes straight through to the renderer. The background image and whole-object Show and Hide
 * work apart from the animation.
 */
using System.Linq;
using SpriteLib;
using UnityEngine;
using UnityEngine.UI;

public class ClockController : MonoBehaviour
{
    public UguiAnimationRenderer AnimationRenderer;

    public void LoadFrames()
    {
        // Frame names run from CLOCK_0001.png to CLOCK_0060.png and are fetched from the scene's
        // SpriteCache in that order.
        var AnimationFrames =
            Enumerable.Range(1, 60)
                .Select(i => string.Format("CLOCK_{0:0000}.png", i))
                .Select(fn => SceneMonoSingleton<SpriteCache>.Instance.GetFrameByName(fn))
                .ToArray();

        var anim = AnimationDefinition.CreateAnimation(AnimationFrames);
        AnimationRenderer.AddAnimation("default", anim);
    }

    public bool IsPaused { get { return this.AnimationRenderer.IsPaused; } set { this.AnimationRenderer.IsPaused = value; } }

    public void StartFrom(int value)
    {
        AnimationRenderer.PlayAnimation("default", null);
        // The frame index is set after PlayAnimation, and this needs the "default" animation
        // registered by LoadFrames.
        AnimationRenderer.CurrentFrameIndex = value;
    }

    public void LoadBackgroundImage(string path)
    {
        var clockBg = this.transform.Find("Background").GetComponent<Image>();
        var bgTexture = TextureUtils.LoadTextureFromDisk(path);

        // A texture in any format other than RGB24 replaces the background at its native size; an
        // RGB24 texture hides the Background object instead.
        if (bgTexture.format != TextureFormat.RGB24)
        {
            clockBg.SetTexture(bgTexture);
            clockBg.SetNativeSize();
        }
        else
        {
            clockBg.gameObject.SetActive(false);
        }
    }

    /* Show and Hide are used when the entire clock is inactive, different from "IsPaused" */
    public void Show()
    {
        this.gameObject.Show();
    }

    public void Hide()
    {
        this.gameObject.Hide();
    }
}
