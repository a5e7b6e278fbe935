/*
 * Shows the atlas frame named by FrameName on the required SpriteRenderer, resolving it through
 * SpriteCache on every Update, in edit mode as well. A name the cache cannot resolve clears the
 * sprite, and a rotated frame is turned 90 degrees about z.
 */
using UnityEngine;

namespace SpriteLib
{
    [AddComponentMenu("SpriteLib/Sprite Frame Renderer")]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteFrameRenderer : MonoBehaviour
    {

        public string FrameName;
        string CurrentFrameName;

        SpriteRenderer SpriteRenderer;

        public void Awake()
        {
            SpriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void Update()
        {
            // An empty name leaves the last sprite and rotation in place.
            if (string.IsNullOrEmpty(FrameName)) {
                return;
            }
           

            if (this.FrameName != this.CurrentFrameName)
            {
                this.CurrentFrameName = this.FrameName;
            }

            UpdateSprite();
        }

        void UpdateSprite()
        {
            // This runs every frame, but SpriteCache keeps SpriteFrames, so the Unity Sprite is
            // created only once per name.
            var spriteFrame = SceneMonoSingleton<SpriteCache>.Instance.GetFrameByName(FrameName);
            if (spriteFrame == null){
                SpriteRenderer.sprite = null;
                this.transform.localEulerAngles = Vector3.zero;
                return;
            }
            
            SpriteRenderer.sprite = spriteFrame.Sprite;

            if (spriteFrame.IsRotated) {
                this.transform.localEulerAngles = new Vector3(0, 0, 90);
            }
            else {
                this.transform.localEulerAngles = Vector3.zero;
            }
        }
    }

}
