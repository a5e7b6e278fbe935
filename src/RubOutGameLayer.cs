using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RubOutGameLayer : ContentLayer, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IEndDragHandler, UnityEngine.EventSystems.IPointerDownHandler
{
	/// <summary>
	/// The intro number.
	/// </summary>
	private int IntroNum;

	/// <summary>
	/// The enc count.
	/// </summary>
	private int EncCount;

	/// <summary>
	/// The items to clear.
	/// </summary>
	private int ItemsToClear;

	/// <summary>
	/// The w.
	/// </summary>
	private int w;

	/// <summary>
	/// The h.
	/// </summary>
	private int h;

	/// <summary>
	/// The rub mask tex.
	/// </summary>
	private Texture2D rubMaskTex;

	/// <summary>
	/// The rub main tex.
	/// </summary>
	private Texture2D rubMainTex;

	/// <summary>
	/// The brush tex.
	/// </summary>
	private Texture2D brushTex;

	/// <summary>
	/// The mesh renderer.
	/// </summary>
	private MeshRenderer meshRenderer;

	/// <summary>
	/// The is done.
	/// </summary>
	private bool IsDone;

	/// <summary>
	/// The items.
	/// </summary>
	private List<GameObject> Items = new List<GameObject>();

    /// <summary>
    /// The covers.
    /// </summary>
    private List<RubOutGameItem> Covers = new List<RubOutGameItem>();

    /// <summary>
    /// The cleared covers.
    /// </summary>
    private List<RubOutGameItem> ClearedCovers = new List<RubOutGameItem>();

    /// <summary>
    /// The rub out item.
    /// </summary>
    public GameObject RubOutItem;

    private GameObject RubberParticle;
    private CustomParticleSystem cpsRubberP;

    /// <summary>
    /// Gets the current level.
    /// </summary>
    /// <value>The current level.</value>
    RubOutLevelModel CurrentLevel
	{
		get
		{
			return (RubOutLevelModel)base.CurrentLevel;
		}
	}

	/// <summary>
	/// Gets the rub out game model.
	/// </summary>
	/// <value>The rub out game model.</value>
	private RubOutGame RubOutGameModel
	{
		get
		{
			return (RubOutGame)Model;
		}
	}

	/// <summary>
	/// Inits the game.
	/// </summary>
	public override void Init()
	{
		base.Init ();
		ShowSplash ();
		EncCount = 0;
		
		//Load the Main Background Music
		StartCoroutine (SoundManager.Instance.StreamBackgroundMusicFromFile (RubOutGameModel.Music));
		LoadSounds ();
	}

	/// <summary>
	/// Loads the sounds.
	/// </summary>
	private void LoadSounds()
	{
		StartCoroutine (SoundManager.Instance.LoadGameSound ("vo_intro", RubOutGameModel.vo_intro, 1));
		StartCoroutine (SoundManager.Instance.LoadGameSound ("vo_help", RubOutGameModel.vo_help, 1));
		StartCoroutine (SoundManager.Instance.LoadGameSound ("vo_end", RubOutGameModel.vo_end, 1));
		StartCoroutine (SoundManager.Instance.LoadGameSound ("vo_idle", RubOutGameModel.vo_idle, 1));
		int i = 1;

        foreach (string path in RubOutGameModel.vo_encourage)
		{
			//If the encouragement tracks are present, then load them.
            StartCoroutine(SoundManager.Instance.LoadGameSound("vo_encourage" + i, path, 1));
            i++;
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
    {
        if (SoundManager.HasInstance) {
            // Stop the background music.
            SoundManager.Instance.StopStreamBackgroundMusic();
            
            // Unload the sounds.
            SoundManager.Instance.UnloadGameSounds();
        }
    }

	/// <summary>
	/// Clears the image with color.
	/// </summary>
	/// <param name="tex">Tex.</param>
	/// <param name="c">C.</param>
	private void ClearImageWithColor(Texture2D tex, Color32 c)
	{
        int yb = 0;
        // Four bytes per pixel, so 1024x768 needs 3,145,728 bytes. Callers pass only transparent
        // black, so every byte is zero.
        byte[] res = new byte[tex.width * tex.height * 4];
        for (int y = 0; y < tex.height; ++y)
		{
            for (int x = 0; x < tex.width; x ++)
			{
                res [yb] = c.r;
                res [yb + 1] = c.g;
                res [yb + 2] = c.b;
                res [yb + 3] = c.a;
                yb += 4;
			}
		}
        tex.LoadRawTextureData(res);
		tex.Apply(false);
	}
	
	/// <summary>
	/// Loads the game data.
	/// </summary>
	public override void LoadGameData()
	{
		base.LoadGameData ();
	}

	
	/// <summary>
	/// Loads the level data.
	/// </summary>
	protected override void LoadLevelData()
	{
		base.LoadLevelData ();

        StartCoroutine(LoadLevelDataCor());
	}

    public IEnumerator LoadLevelDataCor()
    {
        yield return StartCoroutine(base.LoadLevelDataBaseCor((float p) =>
        {
            CommonUI.ShowProgressBar(p * 0.25f);
        }));

        Texture2D backTex = transform.Find("Game/Background").GetComponent<UnityEngine.UI.Image>().sprite.texture;
        // The mask and main textures take the background's pixel size, so mask coordinates match
        // the background.
        w = backTex.width;
        h = backTex.height;
        
        // amount of progress is used to load the level assets; this amount grows gradually from 0.25 to 1.
        float progressAmount = 0.25f;
        CommonUI.ShowProgressBar(progressAmount);
        
        CommonUI.Clock.LoadFrames();
        
        progressAmount = 0.3f;
        CommonUI.ShowProgressBar(progressAmount);
            
        int loadedAnimationsCount = 0;
        // Track how many animations are loaded. This is used to load the progress bar

        // Load the animations for the items
        foreach (RubOutGameItem roItem in CurrentLevel.Items)
        {
            XAnimation xanim = roItem.Animation;
            if(xanim != null)
            {
                xanim.LoadAnimation();
            }

            // Loading spreads over frames so the progress bar can redraw between items.
            yield return new WaitForEndOfFrame();

            loadedAnimationsCount++;
            // Progress runs from 0.3 to 1 across the items. With 4 items, after 2 it is 0.3 + 2/4
            // * 0.7 = 0.65. With no items the loop never runs and nothing is divided.
            CommonUI.ShowProgressBar(progressAmount + ((float)loadedAnimationsCount / (float)CurrentLevel.Items.Count * (1f - progressAmount)));
        }

        CommonUI.ShowProgressBar(1f);
        
        yield return new WaitForEndOfFrame();
        OnLoadLevelDataCompleted();
        CommonUI.HideProgressBar();
    }
    
	/// <summary>
	/// Starts the game.
	/// </summary>
	public override void StartGame()
	{
		base.StartGame ();

		RubOutLevelModel level = CurrentLevel;

		//Preload the animation sounds
		foreach (RubOutGameItem roi in level.Items)
		{
			XAnimation xanim = roi.Animation;
			
			if (xanim != null)
			{
				// The key "actionA_" plus the animation name must match the keys played in
				// CheckIfCleared and TouchBegan.
				StartCoroutine(SoundManager.Instance.LoadGameSound("actionA_"+xanim.Name, PackManager.Instance.GetFullPathForMiniGameAssetName(ChildManager.CurrentChild.CurrentPack.packId,ChildManager.CurrentChild.CurrentContent.Path, xanim.GetSoundByAnimationName("actionA")), 1));
			}
		}

		//Make sure the "Check" button is not visible at this level.
		CommonUI.IsTickButtonVisible = false;
		CommonUI.IsCameraButtonVisible = false;
        
		// instantiate rubber particle.
        RubberParticle = GameObject.Instantiate(Particle);
        cpsRubberP = RubberParticle.GetComponent<CustomParticleSystem>();
        RubberParticle.transform.SetParent(this.transform.Find("Game"), false);
        RubberParticle.transform.SetAsLastSibling();
        
        // prepare particle based on data
		if (System.IO.File.Exists(RubOutGameModel.RubberParticle))
		{
			cpsRubberP.InitWithByteArray(System.IO.File.ReadAllBytes(RubOutGameModel.RubberParticle));
			cpsRubberP.scale = 0.5f;
			cpsRubberP.AutoLoop = true;
			cpsRubberP.resetSystem();
			RubberParticle.Hide();
		}
		else
		{
			Destroy (RubberParticle);
		}
		// Clearing is polled once a second, starting after 5 s.
		InvokeRepeating ("CheckIfCleared",5,1);
		
        // Starting at Covers.Count makes the first call take the reset branch: it waits 1.2 s,
        // then sparkles from cover 0.
        IntroNum = Covers.Count;
        PlayIntroSparkles();
		ResetIdle ();
	}

   
	
	/// <summary>
	/// Resets the idle.
	/// </summary>
	private void ResetIdle()
	{
		InvokeRepeating ("PlayIdle", 12, 12);
	}
	
	/// <summary>
	/// Plaies the idle.
	/// </summary>
	private void PlayIdle()
	{
		SoundManager.Instance.PlayGameSound ("vo_idle");
	}

    /// <summary>
    /// Plaies the intro sparkles.
    /// </summary>
    private void PlayIntroSparkles()
    {
        bool done = false;
        // Plays one sparkle every 0.6 s on the next non-null cover, then pauses 1.2 s and repeats.
        // Covers shrinks as items are cleared, so cleared ones stop sparkling. The >= test also
        // catches an index left past the end after a removal.
        do
        {
            if (IntroNum >= Covers.Count)
            {
                done = true;
                IntroNum = 0;
                Invoke("PlayIntroSparkles", 1.2f);
            }
            else
            {
                if (Covers[IntroNum] != null)
                {
                    PlayParticleAt(Covers[IntroNum].Particle, Covers[IntroNum].ParticlePos);
                    Invoke("PlayIntroSparkles", 0.6f);
                    done = true;
                }
                IntroNum++;
            }
        } while (!done);
    }

    /// <param name="roi">Roi.</param>
    private void RemoveCoverFromMask(RubOutGameItem roi)
    {
        SpriteLib.SpriteFrame coverSpriteFrame = SceneMonoSingleton<SpriteLib.SpriteCache>.Instance.GetFrameByName(roi.CoverSprite);

        // The offsets are how far the full frame exceeds the hit area, which AddCoverToMask
        // clipped to the screen. The erased sub-rectangle is trimmed by that amount on the side
        // that lay off screen. For example, a 200 wide frame with a 150 wide hit area gives
        // offsetX 50, so x moves by 50 and width drops by 50.
        int offsetX = (int)(coverSpriteFrame.GetWidth() - roi.Animation.HitArea.width);
        int offsetY = (int)(coverSpriteFrame.GetHeight() - roi.Animation.HitArea.height);

        Rect element = coverSpriteFrame.Sprite.textureRect;
        if(coverSpriteFrame.IsRotated)
        {
            // In a rotated frame the texture axes are swapped, so the horizontal trim is applied
            // to y and height, and the vertical trim to width.
            if(offsetX != 0 && roi.CoverSpritePos.x - coverSpriteFrame.GetWidth()/2 < 0)
            {
                element.y += offsetX;
                element.height -= offsetX;
            }
            
            if(offsetY != 0 && roi.CoverSpritePos.y + coverSpriteFrame.GetHeight()/2 > Configuration.Resolution.GameScreenHeight)
            {
                element.width -= offsetY;
            }
        }
        else
        {
            if(offsetX != 0 && roi.CoverSpritePos.x - coverSpriteFrame.GetWidth()/2 < 0)
            {
                element.x += offsetX;
                element.width -= offsetX;
            }
            
            if(offsetY != 0 && roi.CoverSpritePos.y + coverSpriteFrame.GetHeight()/2 > Configuration.Resolution.GameScreenHeight)
            {
                element.y += offsetY;
                element.height -= offsetY;
            }
        }
        
        Color[] subPixels = coverSpriteFrame.Sprite.texture.GetPixels((int)element.x, (int)element.y, (int)element.width, (int)element.height);
		meshRenderer.GetComponent<RubOutTexture.RubOut>().DrawShape(subPixels, roi.Animation.HitArea, coverSpriteFrame.IsRotated);
    }
    
    
    /// <param name="roi">Roi.</param>
    /// <param name="dstPixels">Dst pixels.</param>
    /// <param name="dst_w">Dst_w.</param>
    private void AddCoverToMask(RubOutGameItem roi, Color[] dstPixels, int dst_w)
    {
        // dstPixels is row-major, so its height follows from its length and width.
        int dst_h = dstPixels.Length / dst_w;

		//Get the image representing the rubber cover
        SpriteLib.SpriteFrame coverSpriteFrame = SceneMonoSingleton<SpriteLib.SpriteCache>.Instance.GetFrameByName(roi.CoverSprite);
        Rect element = coverSpriteFrame.Sprite.textureRect;
        //This gets the actual pixels. 
        Color[] subPixels = coverSpriteFrame.Sprite.texture.GetPixels((int)element.x, (int)element.y, (int)element.width, (int)element.height);

		//Get the width, the height, position of x, position of y
        int subW = coverSpriteFrame.GetWidth();
        int subH = coverSpriteFrame.GetHeight();
        // The sprite is centred on CoverSpritePos using integer halves (101 / 2 = 50), then
        // shifted by the frame offset.
        int x = (int)(roi.CoverSpritePos.x - subW / 2 + coverSpriteFrame.Offset.X);
        int y = (int)(roi.CoverSpritePos.y - subH / 2 + coverSpriteFrame.Offset.Y);

        for (int x_src = 0; x_src < subW; ++x_src)
        {
            for (int y_src = 0; y_src < subH; ++y_src)
            {
				int src_i = x_src + subW * y_src;
				if(coverSpriteFrame.IsRotated)
				{
					// If bitmap is rotated, iterate by height
					src_i = y_src + subH * (subW - x_src - 1);
				}

                int px = x_src + x;
                int py = y_src + y;

                // Pixels falling outside the mask texture are skipped, so covers may extend past
                // its edges.
                if (px < 0 || px >= dst_w)
                {
                    continue;
                }

                if (py < 0 || py >= dst_h)
                {
                    continue;
                }
                
                int dst_i = px + dst_w * py;

				//This is where blending happens. 
                Color src = subPixels[src_i];
                Color dst = dstPixels[dst_i];

                // Composite formula:
                dstPixels[dst_i] = Blend(ref src, ref dst);
            }
        }

        // Next we need to store the area that this cover takes up for the purpose of collision
        Rect res = new Rect(x, y, subW, subH);
        Rect scr = Configuration.Resolution.GetScreeenRectInGameScreen();
        res = Intersection(res, scr);
        roi.HitArea = res;
        
        if (roi.Animation != null)
        {
            roi.Animation.HitArea = roi.HitArea;
        }
    }

    /// <returns>The intersection.</returns>
    /// <param name="p">P.</param>
    /// <param name="q">Q.</param>
    private Rect Intersection(Rect p, Rect q)
    {
        float minX = Mathf.Max(p.xMin, q.xMin);
        float maxX = Mathf.Min(p.xMax, q.xMax);
        float minY = Mathf.Max(p.yMin, q.yMin);
        float maxY = Mathf.Min(p.yMax, q.yMax);

        // When the rects do not overlap, the width or height comes out negative, and Contains then
        // matches no point.
        return Rect.MinMaxRect(minX, minY, maxX, maxY);
    }

    /// <returns>The blend.</returns>
    /// <param name="src">Source.</param>
    /// <param name="dst">Dst.</param>
    private static Color Blend(ref Color src, ref Color dst)
    {
        // This is the "over" composite of non-premultiplied colours. A source alpha of 0.5 over a
        // destination alpha of 0.5 gives 0.75.
        float alpha = src.a + dst.a * (1 - src.a);

        // When both alphas are zero, transparent black is returned so the channel division is
        // never by zero.
        return (alpha == 0) ? new Color() : new Color(
				(src.r * src.a + dst.r * dst.a * (1 - src.a)) / alpha,
				(src.g * src.a + dst.g * dst.a * (1 - src.a)) / alpha,
				(src.b * src.a + dst.b * dst.a * (1 - src.a)) / alpha,
                alpha);
    }
    
    public void SetupLevel()
    {
        RubOutLevelModel level = CurrentLevel;
        // ItemsToClear counts only items with an animation. Covers without one are still drawn
        // into the mask, but they never end the level.
        ItemsToClear = 0;
        
        Items.Clear ();
        Covers.Clear ();
        ClearedCovers.Clear ();
        
        foreach (RubOutGameItem roi in level.Items)
        {
			Covers.Add(roi);

			XAnimation xanim = roi.Animation;
			if (xanim != null)
			{
				GameObject go = Instantiate(RubOutItem);
				// The object takes the animation name because CheckIfCleared and TouchBegan find
				// it by name. With duplicate names, the first match wins.
				go.name = xanim.Name;
				go.transform.SetParent(Game.transform.Find("ItemsContainer"), false);

				SpriteLib.UguiAnimationRenderer animRenderer = go.GetComponent<SpriteLib.UguiAnimationRenderer>();
				foreach (AnimationUnit unit in xanim.Animations.Values)
				{
					AnimationUnit un = xanim.GetAnimationByName(unit.AnimationName);

					SpriteLib.AnimationDefinition def = un.AnimationDefinition;

					//Add them to the animation renderer. 
					animRenderer.AddAnimation(unit.AnimationName, def);

				}
				
				go.GetComponent<RectTransform>().anchoredPosition = xanim.Position;
				animRenderer.PlayAnimation("idle");
				Items.Add(go);
				ItemsToClear ++;
			}
        }
        
        Transform rubOutGO = transform.Find("Game/RubOut");
        meshRenderer = rubOutGO.GetComponent<MeshRenderer> ();

        // SetupLevel runs on every RevealLevel, so the previous texture is destroyed before a new
        // one is made. Texture2D objects are not garbage collected.
        if (rubMainTex != null)
        {
            DestroyObject(rubMainTex);
            rubMainTex = null;
        }
        rubMainTex = new Texture2D(w, h, TextureFormat.ARGB32, false);
        ClearImageWithColor (rubMainTex, new Color32 (0, 0, 0, 0));
        rubMainTex.wrapMode = TextureWrapMode.Clamp;
        rubMainTex.filterMode = FilterMode.Point;
        meshRenderer.material.SetTexture("_MainTex", rubMainTex);
        
        // This needs meshRenderer assigned and Covers filled, so it must stay after both.
        CreateStampsTexture();

        if (brushTex != null)
        {
            DestroyObject(brushTex);
            brushTex = null;
        }

        SpriteLib.SpriteFrame brushSpriteFrame = SceneMonoSingleton<SpriteLib.SpriteCache>.Instance.GetFrameByName(RubOutGameModel.RubberSprite);
        brushTex = new Texture2D(brushSpriteFrame.GetWidth(), brushSpriteFrame.GetHeight(), TextureFormat.ARGB32, false);
		
		Rect brushElement = brushSpriteFrame.Sprite.textureRect;
		Color[] dstPixels = brushSpriteFrame.Sprite.texture.GetPixels((int)brushElement.x, (int)brushElement.y, (int)brushElement.width, (int)brushElement.height);

		//THIS IS THE ERASER TEXTURE RIGHT HERE:
		//This takes the ORIGINAL EXPECTED WIDTH and HEIGHT. 
        brushTex.SetPixels(dstPixels);
        
        rubOutGO.GetComponent<RubOutTexture.RubOut>().customBrush = brushTex;
		rubOutGO.GetComponent<RubOutTexture.RubOut>().ReadCurrentCustomBrush();
        
        
        rubOutGO.gameObject.Show();
        rubOutGO.GetComponent<RubOutTexture.RubOut>().PrepareTextures();
    }

    /// <summary>
    /// When the level needs to be revealed, this method is called
    /// </summary>
    public override void RevealLevel()
    {
       // SetupLevel and the IsDone reset come before base.RevealLevel, so the new level is checked
       // from a clean state.
       SetupLevel(); 	
	   IsDone = false;

       base.RevealLevel();
	}

    private void CreateStampsTexture()
    {
        if (rubMaskTex != null)
        {
            DestroyObject(rubMaskTex);
            rubMaskTex = null;
        }
        // Texture to store the mask
        rubMaskTex = new Texture2D(w, h, TextureFormat.ARGB32, false);
        ClearImageWithColor(rubMaskTex, new Color32(0, 0, 0, 0));
        
        // Traverse all covers rendering masking them onto the texture
        RenderCoversToTexture(rubMaskTex);
        
        rubMaskTex.wrapMode = TextureWrapMode.Clamp;
        rubMaskTex.filterMode = FilterMode.Point;
        meshRenderer.material.SetTexture("_MaskTex", rubMaskTex);
    }

    /// <param name="tex">Tex.</param>
    private void RenderCoversToTexture(Texture2D tex)
    {
        Color[] pixels = tex.GetPixels();
        
        foreach (RubOutGameItem roi in Covers)
        {
            AddCoverToMask(roi, pixels, tex.width);
        }
        
        tex.SetPixels(pixels);
		tex.Apply();
    }

    /// <summary>
    /// The game will call this method after an item has been cleared while others remain.
    /// </summary>
    private void PlayEncourage()
    {
        if (RubOutGameModel.vo_encourage.Count > 0)
        {
            RubOutLevelModel level = CurrentLevel;
        }
    }

    /// <summary>
    /// This method checks for all scribbling done.
    /// </summary>
    private void CheckIfCleared()
    {
        // A cover counts as cleared only when all five check points on the mask have alpha below
        // 20/255 (about 0.078).
        RubOutGameItem clearedCover = null;

        Color eColor = new Color();
        Color nColor = new Color();
        Color wColor = new Color();
        Color sColor = new Color();
        Color cColor = new Color();

        foreach (RubOutGameItem roi in Covers)
		{
            // each cover is judged by its own check points only: without them it stays covered
            eColor = nColor = wColor = sColor = cColor = Color.white;
            Texture2D maskTex = meshRenderer.material.GetTexture("_MaskTex") as Texture2D;

			if (roi.CheckPoints.Count > 0) 
			{
				//We need the image width and height for this to convert the relative offset to real pixel values
				SpriteLib.SpriteFrame coverSpriteFrame = roi.CoverSpriteSprite;

				int width = coverSpriteFrame.GetWidth();
				int height = coverSpriteFrame.GetHeight();

				//This is the upper left corner of where the image exists
				Vector2 ccp = new Vector2(roi.CoverSpritePos.x - width/2, roi.CoverSpritePos.y - height/2);

				Vector2 offset = roi.CheckPoints[0];
				int x = Mathf.FloorToInt(ccp.x + (offset.x * width));
				int y = Mathf.FloorToInt(ccp.y + (offset.y *height));


				eColor = maskTex.GetPixel(x, y);
				
				offset = roi.CheckPoints[1];
				x = Mathf.FloorToInt(ccp.x + (offset.x * width));
				y = Mathf.FloorToInt(ccp.y + (offset.y *height));
				nColor = maskTex.GetPixel(x, y); 
				
				offset = roi.CheckPoints[2];
				x = Mathf.FloorToInt(ccp.x + (offset.x * width));
				y = Mathf.FloorToInt(ccp.y + (offset.y *height));	
				wColor = maskTex.GetPixel(x, y);
				
				offset = roi.CheckPoints[3];
				x = Mathf.FloorToInt(ccp.x + (offset.x * width));
				y = Mathf.FloorToInt(ccp.y + (offset.y *height));	
				sColor = maskTex.GetPixel(x, y);
				
				offset = roi.CheckPoints[4];
				x = Mathf.FloorToInt(ccp.x + (offset.x * width));
				y = Mathf.FloorToInt(ccp.y + (offset.y *height));
				cColor = maskTex.GetPixel(x, y);


			}

            int clearedPoints = 0;
            if (eColor.a * 255 < 20)
            {
                clearedPoints++;               
            }
            if (nColor.a * 255 < 20)
            {
                clearedPoints++;               
            }
            if (wColor.a * 255 < 20)
            {
                clearedPoints++;               
            }
            if (sColor.a * 255 < 20)
            {
                clearedPoints++; 
            }
            if (cColor.a * 255 < 20)
            {
                clearedPoints++;              
            }

            if (clearedPoints >= 5)
            {
                // Only schedules encouragement while more than one item remains before this clear.
                if (Model.vo_encourage.Count > 0 && ItemsToClear > 1)
                {
                    Invoke("PlayEncourage", 1);
                }
                clearedCover = roi;
                
				XAnimation xanim = roi.Animation;
				if (xanim != null)
				{
                    RemoveCoverFromMask(roi);
					foreach (GameObject go in Items)
					{
						if (go.name == xanim.Name)
						{
							SpriteLib.UguiAnimationRenderer animRenderer = go.GetComponent<SpriteLib.UguiAnimationRenderer>();
                            animRenderer.PlayAnimation("actionA");
							break;
						}
					}

					SoundManager.Instance.PlayGameSound("actionA_" + xanim.Name );
                    // The Contains check stops a cover from lowering ItemsToClear twice.
                    if (clearedCover != null && !ClearedCovers.Contains(clearedCover))
                    {
                        ClearedCovers.Add(clearedCover);
                        ItemsToClear--;
                    }
				}
            }
        }
        
        // Covers is only changed after the loop, because removing from a list during foreach
        // throws.
        if (clearedCover != null)
        {
            Covers.Remove(clearedCover);
            Covers.RemoveAll(ClearedCovers.Contains); // every cover cleared in this pass, not only the last
        }
        
        // IsDone keeps Done from being scheduled twice, and polling stops once every animated item
        // is cleared.
        if (ItemsToClear <= 0 && !IsDone)
        {
            CancelInvoke("CheckIfCleared");
            
            IsDone = true;
            Invoke("Done", 1);
        }
    }
    
    private void Done()
    {
        CancelInvoke("PlayIdle");
        
        transform.Find("Game/RubOut").gameObject.Hide();
        foreach (GameObject go in Items)
		{
            // Items are destroyed immediately so none are left when the lists are cleared and
            // GameOver starts.
            DestroyImmediate(go);
		}
        Items.Clear();
        Covers.Clear();
        ClearedCovers.Clear();
		ChildManager.CurrentChild.LogContent();
        
       if(RubberParticle !=null)
       {
            cpsRubberP.stopSystem();
			cpsRubberP.Disable();
            Destroy(RubberParticle);
       }
        StartCoroutine(GameOver());
    }
    
    /// <returns>.</returns>
    /// <param name="pos">Position.</param>
    private static Vector2 Cocos2DToScreenPosition(Vector2 pos)
    {
        Vector2 screenSize = new Vector2(Configuration.Resolution.GameScreenWidth, Configuration.Resolution.GameScreenHeight);
        // Moves the origin from the corner to the screen centre. On 1024x768, (512, 384) becomes
        // (0, 0).
        return pos - screenSize/2;
    }
    
    /// <param name="path">Path.</param>
    /// <param name="pos">Position.</param>
    private void PlayParticleAt(string path, Vector2 pos)
    {
        GameObject go = Instantiate(Particle);
        go.transform.SetParent(CommonUI.transform.parent, false);
        go.transform.SetAsLastSibling();

        Vector3 posn = Cocos2DToScreenPosition(pos);
        posn.z = -15;
        go.transform.position = posn;

        CustomParticleSystem cps = go.GetComponent<CustomParticleSystem>();
        // A missing particle file destroys the object at once, so no ParticleDone coroutine runs
        // for it.
        if (System.IO.File.Exists(path))
        {
            go.GetComponent<CustomParticleSystem>().InitWithByteArray(System.IO.File.ReadAllBytes(path));
        }
        else
        {
            Destroy(go);
            return;
        }
        cps.resetSystem();
        StartCoroutine(ParticleDone(go));
    }
    
    /// <returns>The done.</returns>
    /// <param name="go">Go.</param>
    private IEnumerator ParticleDone(GameObject go)
    {
        yield return new WaitForSeconds(2f);
        
        go.GetComponent<CustomParticleSystem>().stopSystem();
        go.GetComponent<CustomParticleSystem>().Disable();
        
        Destroy(go);
    }

    /// <summary>
    /// Raises the drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        bool overCover = false;
        Vector2 point = GetComponent<RectTransform>().ToLayer(eventData.position);
        // The rubber particle shows only over a cover that is not yet cleared.
        foreach (RubOutGameItem roi in Covers)
        {
            if (roi.HitArea.Contains(point))
            {
                overCover = true;
                break;
            }
        }

        if (RubberParticle != null)
        {
            if (overCover)
            {
                RubberParticle.Show();
            }
            else
            {
                RubberParticle.Hide();
            }

            Vector3 particlePos = Camera.main.ScreenToWorldPoint(eventData.position);
            // Negative z puts the particle in front of the game layer.
            particlePos.z = -5;
            RubberParticle.transform.position = particlePos;
        }
    }

    /// <summary>
    /// Raises the begin drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        bool overCover = false;
        Vector2 point = GetComponent<RectTransform>().ToLayer(eventData.position);
        foreach (RubOutGameItem roi in Covers)
        {
            if (roi.HitArea.Contains(point))
            {
                overCover = true;
                break;
            }
        }

        if (RubberParticle != null)
        {
            if (overCover)
            {
                RubberParticle.Show();
            }
            else
            {
                RubberParticle.Hide();
            }
        }
    }

    /// <summary>
    /// Raises the end drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (RubberParticle != null)
        {
            RubberParticle.Hide();
        }
    }

    /// <summary>
    /// Raises the pointer down event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        Vector2 localPos;
        RectTransform rectTransform = GetComponent<RectTransform>();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, Camera.main, out localPos);
        // The local point is measured from the pivot. Adding pivot times size moves the origin to
        // the rect's corner to match the hit areas. For example, pivot (0.5, 0.5) and size
        // 1024x768 add (512, 384).
        localPos += new Vector2(rectTransform.pivot.x * rectTransform.sizeDelta.x, rectTransform.pivot.y * rectTransform.sizeDelta.y);
        TouchBegan(localPos);
    }

    /// <summary>
    /// Replays the animation of a cleared item that was touched.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void TouchBegan(Vector2 pos)
    {
        // Only cleared items flagged RepeatAnim replay their action on touch.
        foreach (RubOutGameItem roi in ClearedCovers)
        {
            XAnimation xanim = roi.Animation;
            if (xanim != null && roi.RepeatAnim && xanim.HitArea.Contains(pos))
            {
                foreach (GameObject go in Items)
                {
                    if (go.name == xanim.Name)
                    {
                        go.GetComponent<SpriteLib.UguiAnimationRenderer>().PlayAnimation("actionA");
                        SoundManager.Instance.PlayGameSound("actionA_" + xanim.Name);
                        break;
                    }
                }
            }
        }
    }
};
