/*
 * Runs the in-level HUD. Each frame it mirrors GameManager's score, parts, bonus and time into
 * text, and once the counted parts reach zero (bonus parts in extended play) it shows the
 * completion panel after a delay. It also picks which of the three bomb buttons is visible and
 * rebuilds the screen zones passed to MouseOrbit. The first bomb press places a bomb and the next
 * one detonates it through Bomb, which shows the time slider and schedules OnBombDone. The slider
 * and VR input share Time.timeScale through vrTimescale and vrIgnoreTimeslider, and DestroyLevel
 * clears scene roots before a return to the menu or a reload.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Collections;

[AddComponentMenu("UI/LevelUI")]
public class LevelUI : BaseUI
{
	public int level;
    public string levelName;
	public MouseOrbit mouseOrbit;
	public GameObject bombPrefab;
    /// <summary>
    /// World position where OnBomb instantiates bombPrefab when the unlock button is pressed.
    /// </summary>
    public Vector3 bombPosition;
	/// <summary>
	/// Set when a bomb is placed; while it is non-null Update shows only the explode button.
	/// </summary>
	public GameObject activeBomb;
    public ItemPackImage[] bombImages;
    public AudioClip cameraSound;
    public AudioClip completeSound;
    public Text scoreText;
    public Text timeText;
    public Text partsText;
    public Text bonusText;
    public Text completeTitleText;
    public Text completeScoreText;
    public Text completeHighScoreText;
    public Text completeTimeText;
    public Text completeBestTimeText;
    public GameObject exitPanel;
    public GameObject screenShotPanel;
    public GameObject screenShot;
    public GameObject completePanel;
    public GameObject bombUnlockPanel;
    public GameObject toolUnlockPanel;
    public GameObject scorePanel;
    public GameObject partsPanel;
    public GameObject expanderButton;
    public GameObject bottomPanel;
    public GameObject bottomBar;
    public GameObject buyBombPanel;
    public GameObject bombLockButton;
    public GameObject bombUnlockButton;
    public GameObject bombExplodeButton;
    public GameObject screenshotButton;
    public GameObject screenshotShareButton;
    public GameObject settingsButton;
    public GameObject cameraLook;
    public GameObject[] adPanels;
    public GameObject adAdapter;
    public GameObject demoText;
    public GameObject demoPanel;
    public GameObject hintButton;
    public GameObject hintPanel;
	/// <summary>
	/// Time from detonation until OnBombDone; Invoke counts scaled time, so slowing time stretches
	/// the real wait.
	/// </summary>
	public float bombDuration = 5.0f;
    public Scrollbar timeSlider;
    public GameObject weaponExpanderButton;
    /// <summary>
    /// Screen rects with a top-left origin, rebuilt in every Update and handed to MouseOrbit.
    /// </summary>
    private Rect debugCameraLook;
    private Rect debugTimeSlider;

    /// <summary>
    /// VR button states latched between their down and up events; ResetVRInput clears them when a
    /// bomb sequence ends.
    /// </summary>
    private bool vrTriggerDown = false;
    private bool vrTimeRightDown = false;
    private bool vrTimeLeftDown = false;
    /// <summary>
    /// Resting time scale that the trigger boost decays back to; slider moves and the left and
    /// right VR time buttons update it.
    /// </summary>
    private float vrTimescale = 1;
    private bool vrIgnoreTimeslider = false;

    /// <summary>
    /// Latched once the finish condition holds; completionTime is fixed at that moment, so later
    /// changes to completionDelay do not move a pending completion.
    /// </summary>
    private bool isComplete = false;
    private bool extendedPlay = false;
    public bool hasBeenCompleted = false;
    /// <summary>
    /// Starts at 3 seconds. Bomb sets it to bombDuration + 0.1 so the panel waits past the
    /// explosion, and extended play can set it to Infinity, so completionTime never passes.
    /// </summary>
    private float completionDelay = 3.0f;
    private float completionTime;
    private string caption = string.Empty;
    private Texture2D screenshotTexture;
    /// <summary>
    /// Cast to int and passed as the size factor to CaptureScreenshot.
    /// </summary>
    private float screenShotScale = 1.0f;
    private PurchaseManager purchaseManager;

    /// <summary>
    /// Parts count last seen by HandleHints; hintPartDisassembledTime holds the unscaled time at
    /// which that count last changed.
    /// </summary>
    private int hintPartsTracker = 0;
    private int hintPartThreshold = 0;
    /// <summary>
    /// Fraction of the starting parts. With 120 parts the threshold is floor(120 * 0.05) = 6, so
    /// the hint button appears once 6 or fewer parts remain and none has been removed for 300
    /// unscaled seconds.
    /// </summary>
    private const float HINTPARTTHRESHOLD = 0.05f;
    private float hintPartDisassembledTime;
    private const float HINTPARTDURATION = 300.0f;

    /// <summary>
    /// Last values written to the texts, so a text is only rewritten when GameManager's value
    /// differs; a value still at 0 is never written.
    /// </summary>
    private int score = 0;
    private int parts = 0;
    private int bonus = 0;

	// Use this for initialization
    protected void Start ()
    {        
        print("Load level " + level);
        GameManager.GetInstance().OnLoadLevel(level);
        GameManager.GetInstance().EnableTimer(true);
        GameObject titleUI = MainMenuUI.Instance;
        if(titleUI)
        {
            previousGui = titleUI;
        }
        hintPartThreshold = Mathf.FloorToInt(GameManager.GetInstance().GetParts() * HINTPARTTHRESHOLD);

        GameObject puObject = GameObject.Find("/PurchaseManager");
        if (!puObject)
        {
            print("Warning: PurchaseManager not found");
            // Without a PurchaseManager the purchase refresh and the demo-mode panels are skipped.
            return;
        }
        purchaseManager = puObject.GetComponent<PurchaseManager>();
        RefreshPurchaseState();
        
        if(GameManager.GetInstance().GetDemoMode())
		{
           demoText.SetActive(true);
           demoPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Recomputes hasBeenCompleted and ad visibility from PurchaseManager, then forwards the same
    /// message to the WeaponUI root. When ads are off, the ad adapter is destroyed and the field is
    /// nulled, so OnMainMenu and OnReload skip the interstitial from then on.
    /// </summary>
    public void RefreshPurchaseState()
    {
        if (purchaseManager != null)
        {
            hasBeenCompleted = GameManager.GetInstance().HasLevelBeenCompleted() || purchaseManager.IsPurchased(ProductId.UNLOCKBOMB);
            if (purchaseManager.ShowAds() || GameManager.GetInstance().GetDemoMode())
            {
                if (adAdapter != null)
                {
                    adAdapter.SetActive(true);
                }
            }
            else
            {
                if (adAdapter != null)
                {
                    Destroy(adAdapter);
                    adAdapter = null;
                }
            }
        }

        GameObject weaponUIObj = GameObject.Find("/WeaponUI");
        if(weaponUIObj != null)
        {
            weaponUIObj.SendMessage("RefreshPurchaseState");
        }

    }

    private string toolUnlocked;
    /// <summary>
    /// Builds a comma-separated list of unlocked tool names; "A" then "B" gives "A, B".
    /// </summary>
    public void OnToolUnlocked(string toolName)
    {
        if (String.IsNullOrEmpty(toolUnlocked))
        {
            toolUnlocked = toolName;
        }
        else
        {
            toolUnlocked = toolUnlocked + ", " + toolName;
        }
    }

    /// <summary>
    /// Resets time scale and leaves 3D mode before DestroyLevel clears the scene, then pops back to
    /// the main menu instance.
    /// </summary>
    public void OnMainMenu()
    {
        if (adAdapter != null)
        {
            AdAdapter.ShowInterstitial();
        }
        Time.timeScale = 1;
        if (mouseOrbit && mouseOrbit.IsTurnOn3D())
        {
            mouseOrbit.TurnOn3D(false);
        }
        DestroyLevel();
        ResumeMusic();
        previousGui = MainMenuUI.Instance;
        PopGUI();
    }

    protected void OnEnable()
    {
        RefreshPurchaseState();
        EnableDisableControlUI(true);
    }

	// Update is called once per frame
    protected void Update()
    {
        // Uses the scale computed in the previous frame's camera-look calculation.
        TouchTracker.UpdateTapCount(scale);

        int actualScore = GameManager.GetInstance().GetScore();
        int actualParts = GameManager.GetInstance().GetParts();
        int actualBonus = GameManager.GetInstance().GetBonusParts();
        if (actualScore != score)
        {
            scoreText.text = actualScore.ToString();
            score = actualScore;
        }
        timeText.text = GameManager.GetInstance().GetTimeString();
        if (actualParts != parts)
        {
            partsText.text = actualParts.ToString();
            parts = actualParts;
        }
        if (actualBonus != bonus)
        {
            bonusText.text = actualBonus.ToString();
            bonus = actualBonus;
        }
        HandleHints();

        // In normal play the level ends when the counted parts reach zero; after OnExtendedPlay it
        // ends when the bonus parts reach zero instead.
        bool isFinished = extendedPlay ? (GameManager.GetInstance().GetBonusParts() == 0) : (GameManager.GetInstance().GetParts() == 0);
        if(isFinished && !isComplete)
        {
            isComplete = true;
            completionTime = Time.time + completionDelay;
        }

        // The activeSelf check fills and opens the completion panel once, not every frame.
        if(isComplete && !completePanel.activeSelf)
        {
            if(Time.time > completionTime)
            {
                    completeTitleText.text = GameManager.GetInstance().GetUsedBomb() ? "Destroyed!" : "Disassembled!";
                int highScore = GameManager.GetInstance().GetHiScore();
                    // "New!" is appended whenever this run's score equals the stored high score;
                    // for example, score 500 and high score 500 give "500  New!".
                    string highScoreString = highScore.ToString() + (score == highScore ? "  New!" : string.Empty);
                string bestTime = GameManager.GetInstance().GetBestTimeString();
                string endTime = GameManager.GetInstance().GetEndTimeString();
                bestTime += (bestTime == endTime ? "  New!" : string.Empty);
                    completeBestTimeText.text = bestTime;
                    completeTimeText.text = endTime;

                    completeHighScoreText.text = highScoreString;
                    completeScoreText.text = score.ToString();                
                    // A level not yet completed and without the bomb purchase shows the bomb
                    // unlock panel.
                    if (!hasBeenCompleted)
                    {
                        bombUnlockPanel.SetActive(true);
                        RefreshPurchaseState();
                    }
                    EnableDisableControlUI(false);
                    timeSlider.gameObject.SetActive(false);
                    screenShotPanel.SetActive(false);
                    hintPanel.SetActive(false);
                    hintButton.SetActive(false);
                    completePanel.SetActive(true);

                    // A temporary audio object plays the completion sound and is destroyed after
                    // the clip's length.
                    GameObject audioclipObj = new GameObject("Complete sound"); 
                    AudioSource completeAudioSrc = audioclipObj.AddComponent < AudioSource >(); 
                    audioclipObj.transform.position = this.transform.position; 
                    completeAudioSrc.playOnAwake = false; 
                    completeAudioSrc.loop = false; 
                    completeAudioSrc.clip = completeSound; 
                    completeAudioSrc.rolloffMode = AudioRolloffMode.Linear;

                    completeAudioSrc.Play();
                    Destroy(audioclipObj, completeAudioSrc.clip.length);
            }
        }

        // Exactly one bomb button is visible. Explode shows while a bomb exists, unlock shows when
        // the bomb is available and the slow-motion slider is hidden, and lock shows otherwise.
        if(activeBomb)
        {
            bombExplodeButton.SetActive(true);
            bombUnlockButton.SetActive(false);
            bombLockButton.SetActive(false);
        }
        else if(hasBeenCompleted && !timeSlider.gameObject.activeSelf)
        {
            bombExplodeButton.SetActive(false);
            bombUnlockButton.SetActive(true);
            bombLockButton.SetActive(false);
        }
        else
        {
            bombExplodeButton.SetActive(false);
            bombUnlockButton.SetActive(false);
            bombLockButton.SetActive(true);
        }

        //Camera look zone calculations
        RectTransform cameraLookRect = cameraLook.GetComponent<RectTransform>();
        
        HorizontalLayoutGroup bottomBarLayout = bottomBar.GetComponent<HorizontalLayoutGroup>();
        if(Screen.width < Screen.height)
        {
            bottomBarLayout.padding.right = 30;
        }
        else
        {
            bottomBarLayout.padding.right = 60;
        }

        RectTransform timeSliderRect = timeSlider.GetComponent<RectTransform>();
        
        //Calculate debug zones
        Vector3[] v = new Vector3[4];
        cameraLookRect.GetWorldCorners(v);
        Vector3[] w = new Vector3[4];
        timeSliderRect.GetWorldCorners(w);
        
        int i = 0;
        foreach (Vector3 vec in v)
        {
            v[i++] = new Vector3(vec.x, Screen.height - vec.y, vec.z);
        }

        i = 0;
        foreach (Vector3 vec in w)
        {
            w[i++] = new Vector3(vec.x, Screen.height - vec.y, vec.z);
        }

        // Spans top-left to bottom-right with 5 px of padding on each side; flipped corners (100,
        // 50) and (300, 250) give Rect(95, 45, 210, 210).
        debugCameraLook = new Rect(v[1] - new Vector3(5,5,0), v[3] - v[1] + new Vector3(10, 10, 0));       
        mouseOrbit.SetCameraLookZone(debugCameraLook);

        // Widened by 20 px horizontally on each side and registered as a dead zone only while the
        // slider is active.
        debugTimeSlider = new Rect(w[1] - new Vector3(20, 0, 0), w[3] - w[1] + new Vector3(40, 0, 0));
        if (timeSlider.IsActive())
        {
            mouseOrbit.SetDeadZones(new Rect[] { debugTimeSlider });
        }

        // The zero-width guard avoids a division by zero. The orbit scale is floor(dpi / 100),
        // using 250 dpi when the value is unknown, so 320 dpi gives 3. The look scale is on-screen
        // width over layout width, so 400 px for a 200-unit rect gives 2.
        if (cameraLookRect.rect.width != 0)
        {
            mouseOrbit.SetScale(Mathf.Floor( (Screen.dpi == 0 ? 250 : Screen.dpi) / 100 ));
            scale = (v[2].x - v[1].x) / cameraLookRect.rect.width;
            mouseOrbit.SetCameraLookScale(scale);
        }

        // Escape closes the topmost state in this priority: 3D mode, the exit panel, the
        // screenshot panel, the buy-bomb panel, the hint panel. Otherwise it opens the exit panel.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (mouseOrbit.IsTurnOn3D())
            {
                mouseOrbit.TurnOn3D(false);
            }
            else if (exitPanel.activeSelf)
            {
                OnPlay();
            }
            else if (screenShotPanel.activeSelf)
            {
                OnScreenshotExit();
            }
            else if (buyBombPanel.activeSelf)
            {
                OnBombBack();
            }
            else if (hintPanel.activeSelf)
            {
                OnHintExit();
            }
            else
            {
                OnExit();
            }
        }
        HandleVRInput();

        // The ad banner height sizes each ad spacer panel; it is 0 when there is no
        // PurchaseManager.
        int adMobHeight = 0;
        if (purchaseManager != null) {
            adMobHeight = AdAdapter.GetAdMobHeight(purchaseManager.ShowAds() || GameManager.GetInstance().GetDemoMode());
        }
        foreach (GameObject adPanel in adPanels)
        {
            adPanel.GetComponent<LayoutElement>().preferredHeight = adMobHeight;
        }
    }

    public void OnExit()
    {
        EnableDisableControlUI(false);
        exitPanel.SetActive(true);
    }

    public void OnDemo()
    {      
        StartCoroutine(SetInactiveNextFrame(new GameObject[] { demoPanel }));      
    }

    public void OnPlay()
    {
        EnableDisableControlUI(true);
        StartCoroutine(SetInactiveNextFrame(new GameObject[] { exitPanel }));       
    }

    /// <summary>
    /// Clearing isComplete lets Update test the bonus-part condition. If no bonus parts remain on
    /// the first call, or on any later call, the delay becomes Infinity, so the panel does not
    /// reopen by itself.
    /// </summary>
    public void OnExtendedPlay()
    {
        isComplete = false;
        if(!extendedPlay)
        {
            extendedPlay = true;
            if(GameManager.GetInstance().GetBonusParts() == 0)
            {
                completionDelay = Mathf.Infinity;
            }
        }
        else
        {
            completionDelay = Mathf.Infinity;
        }
        StartCoroutine(SetInactiveNextFrame(new GameObject[] { completePanel }));
        EnableDisableControlUI(true);
    }

    public void OnScreenshot()
    {
        StartCoroutine(Screenshot());
    }

    /// <summary>
    /// The texture is freed once the image has been saved.
    /// </summary>
    public void OnScreenshotSave()
    {
        PhotoAlbumUtils.SaveImageToPhotoAlbum("Screenshot.png");
        Destroy(screenshotTexture);
        StartCoroutine(SetInactiveNextFrame(new GameObject[] { screenShotPanel }));
    }

    public void OnScreenshotShare()
    {
        caption = "Destroyed " + levelName + " in Disassembly 3D for Android!";
        // Shares the PNG that Screenshot wrote into the temporary cache.
        ShareAndroid.OpenAndroidShare(caption, Application.temporaryCachePath + "/Screenshot.png");
    }

    public void OnScreenshotExit()
    {
        StartCoroutine(SetInactiveNextFrame(new GameObject[] { screenShotPanel }));
    }

    public void OnSettings()
    {
        EnableDisableControlUI(false);
    }

    public void On3D()
    {
	 	if(mouseOrbit)
            mouseOrbit.TurnOn3D(!mouseOrbit.IsTurnOn3D());
    }

    /// <summary>
    /// The action depends on which button the last Update made visible, and demo mode blocks all of
    /// them. The buy panel opens only while the slow-motion slider is hidden.
    /// </summary>
    public void OnBomb()
    {
        if (GameManager.GetInstance().GetDemoMode())
        {
            return;
        }

		if(bombExplodeButton.activeSelf)
		{
		    Bomb();
        }
        else if(bombLockButton.activeSelf)
        {
            if (!timeSlider.gameObject.activeSelf)
            {
                buyBombPanel.SetActive(true);
            }
        }
        else if(bombUnlockButton.activeSelf)
        {
            print("Bomb");
    	    activeBomb = Instantiate(bombPrefab, bombPosition, bombPrefab.transform.rotation);
    		activeBomb.SetActive(true);

            // A separate object on the ConcaveRehit layer carries a non-convex copy of the bomb's
            // mesh collider. It has no parent, so the bomb's world scale becomes its local scale.
            GameObject concave = new GameObject(activeBomb.name + "_Concave");
            concave.layer = LayerMask.NameToLayer("ConcaveRehit");
            ConcaveRehit concaveRehit = concave.AddComponent<ConcaveRehit>();
            concaveRehit.parentObject = activeBomb;
            
            MeshFilter bombMesh = activeBomb.GetComponent<MeshFilter>();
            MeshCollider bombMeshCollider = concave.AddComponent<MeshCollider>();
            bombMeshCollider.sharedMesh = bombMesh.sharedMesh;
            bombMeshCollider.convex = false;

            concave.transform.position = activeBomb.transform.position;
            concave.transform.rotation = activeBomb.transform.rotation;
            concave.transform.parent = null;
            concave.transform.localScale = activeBomb.transform.lossyScale;
        }
    }

    // The buy button of the buy-bomb panel.
    public void OnBuyBomb()
    {
        SwitchToPreview("Unlock Bomb", ProductId.UNLOCKBOMB, bombImages);
    }

    public void OnBombBack()
    {
        StartCoroutine(SetInactiveNextFrame(new GameObject[] { buyBombPanel }));
    }

    /// <summary>
    /// Tears the level down, resets time and completion state, then spawns a loading screen for the
    /// active scene pushed over the main menu.
    /// </summary>
    public void OnReload()
    {      
        if (adAdapter != null)
        {
            AdAdapter.ShowInterstitial();
        }
        DestroyLevel();
        timeSlider.gameObject.SetActive(false);
        Time.timeScale = 1;
        completePanel.SetActive(false);
        isComplete = false;
        GameObject loadingScreenObj = Instantiate(loadingScreen, Vector3.zero, Quaternion.identity);
        LoadingUI loadingUI = loadingScreenObj.GetComponent<LoadingUI>();
        loadingUI.SetLoadingLevel(SceneManager.GetActiveScene().name);
        loadingUI.previousGui = mainMenu;
        loadingUI.PushActiveGUI(mainMenu, loadingScreenObj);
    }

    protected void OnGUI()
    {
        // Stylus taps are counted at a fixed scale of 1, unlike touch taps, which use scale.
        StylusTracker.UpdateTapCount(1.0f);
    }

	/// <summary>
	/// Does nothing without a placed bomb. The slider starts at sqrt of the current time scale, so
	/// time continues unchanged until the player moves it.
	/// </summary>
	public void Bomb()
	{
		if(activeBomb)
		{
            activeBomb.SendMessage("OnBomb", null, SendMessageOptions.DontRequireReceiver);
            timeSlider.gameObject.SetActive(true);
            timeSlider.value = MapToTimeSlider(Time.timeScale);
            vrTimescale = Time.timeScale;
			Invoke("OnBombDone", bombDuration);
            completionDelay = bombDuration + 0.1f;
            AchievementManager.Instance.IncrementStat("bomb", 1);
		}
	}

	/// <summary>
	/// Restores normal time and drops VR button latches so a held button does not carry into the
	/// next bomb.
	/// </summary>
	public void OnBombDone()
	{
        timeSlider.gameObject.SetActive(false);
		Time.timeScale = 1;
        ResetVRInput();
	}

    /// <summary>
    /// A player's move squares the slider value into the time scale and makes that scale the VR
    /// resting value.
    /// </summary>
    public void OnTimeSlider()
    {       
        // A value the VR input wrote keeps the scale it set and the resting scale; the player's own move sets both.
        if (vrIgnoreTimeslider)
        {
            vrIgnoreTimeslider = false;
        }
        else
        {
            Time.timeScale = MapFromTimeSlider(timeSlider.value);
            vrTimescale = Time.timeScale;
        }
    }

	/// <summary>
	/// Waits one frame, hides the HUD, and waits again so the hidden UI is absent from the capture.
	/// It then polls each frame until the cached PNG exists with a nonzero length, waits half a
	/// real second, restores the HUD, and loads the PNG into a texture for the preview panel.
	/// </summary>
	public IEnumerator Screenshot()
	{      
        print("screen shot");
        print(Application.temporaryCachePath);

		yield return 0;

		scorePanel.SetActive(false);
		partsPanel.SetActive(false);
		expanderButton.SetActive(false);
		bottomPanel.SetActive(false);
        EnableDisableControlUI(false);
        EnableDisableWeaponUI(false);
        if(mouseOrbit)
        {
            mouseOrbit.HighlightSelected(false);
        }
		yield return 0;

        GameObject audioclipObj = new GameObject("Camera sound");
        AudioSource cameraAudioSrc = audioclipObj.AddComponent<AudioSource>();
        audioclipObj.transform.position = this.transform.position;
        cameraAudioSrc.playOnAwake = false;
        cameraAudioSrc.loop = false;
        cameraAudioSrc.clip = cameraSound; 
        cameraAudioSrc.rolloffMode = AudioRolloffMode.Linear;
        cameraAudioSrc.Play();

        // The old file is deleted first so the poll below cannot accept the previous capture.
        System.IO.File.Delete(Application.temporaryCachePath + "/Screenshot.png");
        Application.CaptureScreenshot("../cache/Screenshot.png", (int)screenShotScale);
        yield return new WaitForEndOfFrame();

        System.IO.FileInfo fileInfo = new System.IO.FileInfo(Application.temporaryCachePath + "/Screenshot.png");       
        while(!fileInfo.Exists || fileInfo.Length == 0)
        {
            yield return 0;          
            fileInfo.Refresh();
        }

        float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }

        Destroy(audioclipObj);
        
        scorePanel.SetActive(true);
		partsPanel.SetActive(true);
		expanderButton.SetActive(true);
		bottomPanel.SetActive(true);
        EnableDisableControlUI(true);
        EnableDisableWeaponUI(true);
        if (mouseOrbit)
        {
            mouseOrbit.HighlightSelected(true);
        }
        if (screenshotTexture)
        {
            Destroy(screenshotTexture);
        }
        System.IO.FileStream fs = new System.IO.FileStream(Application.temporaryCachePath + "/Screenshot.png", System.IO.FileMode.Open);
        byte[] pngBytes = new byte[0];
        if (fs != null)
        {
            pngBytes = new Byte[fs.Length];
            fs.Read(pngBytes, 0, pngBytes.Length);
            fs.Close();
        }
        // LoadImage replaces the 4x4 placeholder with the PNG's own size, which sets the aspect
        // ratio below.
        screenshotTexture = new Texture2D(4, 4, TextureFormat.RGB24, false);
        screenshotTexture.LoadImage(pngBytes);
        screenShot.GetComponent<RawImage>().texture = screenshotTexture;
        screenShot.GetComponent<AspectRatioFitter>().aspectRatio = (float)screenshotTexture.width / (float)screenshotTexture.height;
		screenShotPanel.SetActive(true);
    }

    /// <summary>
    /// Configures an ItemPreviewUI with the product, title and images and sets this object as its
    /// previousGui before pushing it.
    /// </summary>
    public void SwitchToPreview(string itemTitle, string productId, ItemPackImage[] previewImages)
    {
        GameObject previewUIObj = Instantiate(itemPreview, Vector3.zero, Quaternion.identity);
        ItemPreviewUI previewUI = previewUIObj.GetComponent<ItemPreviewUI>();
        previewUI.productId = productId;
        previewUI.itemTitle = itemTitle;
        previewUI.itemImages = previewImages;
        previewUI.previousGui = this.gameObject;
        previewUI.PushGUI(gameObject, previewUIObj);
        Destroy(previewUIObj);
    }

    private void OnApplicationQuit()
    {
        GameManager.GetInstance().OnDestroyLevel();
    }

    /// <summary>
    /// Destroys every scene root except those tagged DontDestroyOnLoad, the root with the reserved
    /// name, the EventSystem, the LevelUI holder and the main camera. The main camera's audio is
    /// stopped instead. Unused assets are then unloaded and a collection is forced.
    /// </summary>
    public void DestroyLevel()
    {
        print("destroying level");
        GameManager.GetInstance().OnDestroyLevel();
        GameObject[] rootList = SceneManager.GetActiveScene().GetRootGameObjects();
        foreach(GameObject rootObj in rootList)
        {
            if(rootObj && rootObj.tag != "DontDestroyOnLoad" && rootObj.name != "prime[31]")
            {
                if (rootObj.transform.parent != null && rootObj.transform.parent.name == "prime[31]")
                {
                    continue;
                }
                if(rootObj.GetComponent<EventSystem>())
                {
                    continue;
                }
                if(rootObj.GetComponent<LevelUI>())
                {
                    continue;
                }
                if(rootObj.GetComponent<Camera>() && rootObj.GetComponent<Camera>() == Camera.main)
                {
                    if(rootObj.GetComponent<AudioSource>())
                    {
                        rootObj.GetComponent<AudioSource>().Stop();
                    }
                }
                else
                {
                    Destroy(rootObj);
                }
            }
        }
        Resources.UnloadUnusedAssets();
        GC.Collect();
        print("destroying level done");
    }

    /// <summary>
    /// Once the hint has been enabled, each press selects the first required, counted part that can
    /// be removed now and deselects it after half a real second. Before that, the press opens the
    /// hint offer panel.
    /// </summary>
    public void OnHintButton()
    {           
        if (GameManager.GetInstance().GetUsedHint())
        {
            Disassemble[] dArray = FindObjectsOfType<Disassemble>();
            foreach (Disassemble d in dArray)
            {
                if (d && !d.isOptional && !d.doNotCount && d.CanDisassemble())
                {
                    d.gameObject.SendMessage("OnSelected", null, SendMessageOptions.DontRequireReceiver);
                    StartCoroutine(HintDeselect(d.gameObject));
                    break;
                }
            }
        }
        else
        {
            hintPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Records hint use first, so the recursive OnHintButton call takes the selection branch.
    /// </summary>
    public void OnHintEnable()
    {
        GameManager.GetInstance().SetUsedHint(true);
        StartCoroutine(SetInactiveNextFrame(new GameObject[] { hintPanel }));  
        OnHintButton();
    }

    public void OnHintExit()
    {
        StartCoroutine(SetInactiveNextFrame(new GameObject[] { hintPanel })); 
    }

    /// <summary>
    /// Runs only while the hint button is hidden and outside extended play; any change in the parts
    /// count restarts the 300-second idle timer.
    /// </summary>
    private void HandleHints()
    {
        if(!hintButton.activeSelf && !extendedPlay)
        {
            int parts = GameManager.GetInstance().GetParts();

            if (hintPartsTracker != parts)
            {
                hintPartsTracker = parts;
                hintPartDisassembledTime = Time.unscaledTime;
            }
            else if(Time.unscaledTime - hintPartDisassembledTime > HINTPARTDURATION && hintPartsTracker <= hintPartThreshold)
            {
                hintButton.SetActive(true);
            }
        }
    }

    System.Collections.IEnumerator HintDeselect(GameObject go)
    {
        // Realtime waiting keeps the highlight at half a second even in slow motion; the null
        // check covers a part destroyed meanwhile.
        yield return new WaitForSecondsRealtime(0.5f);
        if (go)
        {
            go.SendMessage("OnDeselected", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Toggles the Canvas component, so ControlUI's object stays active while it is hidden.
    /// </summary>
    private void EnableDisableControlUI(bool enable)
    {
        GameObject ctrlUIObj = GameObject.Find("/ControlUI");
        if (ctrlUIObj != null)
        {
            ctrlUIObj.GetComponent<Canvas>().enabled = enable;
        }
    }

    private void EnableDisableWeaponUI(bool enable)
    {
        GameObject weaponUIObj = GameObject.Find("/WeaponUI");
        if(weaponUIObj != null)
        {
            weaponUIObj.GetComponent<Canvas>().enabled = enable;
        }

        if(weaponExpanderButton != null)
        {
            weaponExpanderButton.SetActive(enable);
        }
    }

    /// <summary>
    /// Squares the slider value, so 0.5 gives 0.25. Results above 0.9 snap to 1, so a slider value
    /// above about 0.949 means full speed.
    /// </summary>
    private float MapFromTimeSlider(float timeSliderVal)
    {
        float timeScaleVal = timeSliderVal * timeSliderVal;        
        if (timeScaleVal > 0.9f) {timeScaleVal = 1.0f; }
        return timeScaleVal;
    }

    /// <summary>
    /// Inverse of the squaring, so a time scale of 0.25 puts the slider at 0.5.
    /// </summary>
    private float MapToTimeSlider(float timeScale)
    {
        return Mathf.Sqrt(timeScale);
    }

    /// <summary>
    /// A trigger release calls OnBomb in every state. While the slider is shown, the right and left
    /// buttons raise or lower time by 0.75 per real second and move the resting value. Holding the
    /// trigger boosts time toward 1, never below the resting value, and releasing it decays time at
    /// 1.5 per second: resting 0.2, held 1 s gives 0.95, which returns to 0.2 in 0.5 s.
    /// </summary>
    private void HandleVRInput()
    {
        if (VRControllerTracker.GetTopTriggerUp())
        {
            OnBomb();
        }

        if (timeSlider.gameObject.activeSelf)
        {

           if (VRControllerTracker.GetTopTriggerDown())
            {
                vrTriggerDown = true;
            }

            if (VRControllerTracker.GetTopTriggerUp())
            {
                vrTriggerDown = false;
            }

            if (VRControllerTracker.GetWeaponLeftDown())
            {
                vrTimeLeftDown = true;
            }

            if (VRControllerTracker.GetWeaponLeftUp())
            {
                vrTimeLeftDown = false;
            }

            if (VRControllerTracker.GetWeaponRightDown())
            {
                vrTimeRightDown = true;
            }

            if (VRControllerTracker.GetWeaponRightUp())
            {
                vrTimeRightDown = false;
            }

            if (vrTimeRightDown)
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale + (0.75f * Time.unscaledDeltaTime), 0.0f, 1.0f);
                vrIgnoreTimeslider = true;
                timeSlider.value = MapToTimeSlider(Time.timeScale);
                vrTimescale = Time.timeScale;
            }

            if (vrTimeLeftDown)
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale - (0.75f * Time.unscaledDeltaTime), 0.0f, 1.0f);
                vrIgnoreTimeslider = true;
                timeSlider.value = MapToTimeSlider(Time.timeScale);
                vrTimescale = Time.timeScale;
            }

            if (vrTriggerDown)
            {           
                Time.timeScale = Mathf.Clamp(Time.timeScale + (0.75f * Time.unscaledDeltaTime), vrTimescale, 1.0f);
                vrIgnoreTimeslider = true;
                timeSlider.value = MapToTimeSlider(Time.timeScale);
            }
            else
            {
                if (Time.timeScale != vrTimescale)
                {
                    Time.timeScale = Mathf.Clamp(Time.timeScale - (1.5f * Time.unscaledDeltaTime), vrTimescale, 1.0f);
                    vrIgnoreTimeslider = true;
                    timeSlider.value = MapToTimeSlider(Time.timeScale);
                }
            }           
            // A write that left the slider's value unchanged called no OnTimeSlider, so the flag is cleared here.
            vrIgnoreTimeslider = false;
        }
    }

    private void ResetVRInput()
    {
        vrTriggerDown = false;
        vrTimeLeftDown = false;
        vrTimeRightDown = false;
    }
}
