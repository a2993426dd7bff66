/*
 * Builds the weapon bar for camera-held tools. It preloads every tool prefab behind a loading
 * screen, restores the saved assignment of tools to buttons, and then keeps one copy of the
 * selected tool parented to the main camera. Awake must run before Start and PreloadWeapons,
 * because it replaces loadingScreen with the live copy that they update and destroy. Each frame,
 * Update resizes the bar, shows as many buttons as fit, and turns keyboard, mouse and VR
 * controller input into selection changes, fire messages or time-scale changes.
 * FireSelectionChanged is the single path that swaps the held tool, rechecks its lock and
 * refreshes the fire button, crosshair and tool menu. The on-screen slider and the VR time
 * controls share the time scale, and a flag stops the slider callback from overwriting what VR
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/WeaponUI")]
public class WeaponUI : BaseUI
{
    /// <summary>
    /// Index into weaponButtons of the selected button. -1 means nothing is selected yet;
    /// FireSelectionChanged ignores -1, and starting from it keeps the first real selection silent.
    /// </summary>
    int buttonIndex = -1;
    public WeaponButton[] weaponButtons;
    public AudioClip buttonSound;
    public SteamVRTool[] weaponList;
    public GameObject[] listeners;
    public GameObject buttonBar;
    public GameObject placementText;
    public GameObject adPanel;
    public GameObject fireButton;
    public Scrollbar timeSlider;
    public GameObject crossHair;

    bool preloading = true;
    /// <summary>
    /// Loading progress shown while preloading. It starts at 0.9 and PreloadWeapons adds a tenth
    /// spread over all weapons, so it ends at 1.0.
    /// </summary>
    float preloadProgress = 0.9f;

    bool vrTriggerDown = false;
    bool vrTimeRightDown = false;
    bool vrTimeLeftDown = false;
    /// <summary>
    /// Resting time scale in VR: holding the trigger ramps time up from it, and releasing lets time
    /// fall back to it. Left/right and the slider change it. It starts at 0, so until one of them
    /// sets it, the expanded bar eases time down to 0.
    /// </summary>
    float vrTimescale = 0.0f;
    /// <summary>
    /// Set just before VR code writes timeSlider.value, so the OnTimeSlider call raised by that
    /// write is skipped.
    /// </summary>
    bool vrIgnoreTimeslider = false;

    PurchaseManager purchaseManager;

    bool[] toolUnlockState;

    SteamVRTool currentTool;

    /// <summary>
    /// How many buttons fit in the bar this frame. Update recomputes it, and VR selection is
    /// clamped below it.
    /// </summary>
    int weaponButtonsLength = 1;

    /// <summary>
    /// Last value passed on by OnFire, so a value repeated on consecutive calls reaches the tool
    /// only once.
    /// </summary>
    float lastTriggerVal;

    bool weaponBarExpanded;

    /// <summary>
    /// Seconds that both mouse buttons have been held together; 0 means they are not held.
    /// </summary>
    float doubleMouseTime = 0;

    ToolMenuUI toolMenuUi;

    // Use this for initialization
    protected void Start()
    {

        // The tool menu is found by its root path and hidden at first. OnDot reopens it, and it is
        // hidden again whenever the bar collapses.
        GameObject found = GameObject.Find("/ToolMenuUI");
        if (found)
        {
            toolMenuUi = found.GetComponent<ToolMenuUI>();
            found.SetActive(false);
        }

        // In demo mode the bar is not used: the loading screen is removed, this object is
        // deactivated, and neither preloading nor purchase state is set up.
        if(GameManager.GetInstance().GetDemoMode()) {
            preloading = false;
            loadingScreen.SetActive(false);
            Destroy(loadingScreen);
            gameObject.SetActive(false);
            return;
        }

        StartCoroutine(PreloadWeapons());

        GameObject foundPm = GameObject.Find("/PurchaseManager");
        if (!foundPm)
        {
            print("Warning: PurchaseManager not found");
            return;
        }
        purchaseManager = foundPm.GetComponent<PurchaseManager>();
        // buttonIndex is still -1 here, so this only sets the lock icons. The selection itself is
        // made when preloading finishes.
        RefreshPurchaseState();
    }

    protected void Awake()
    {
        // The reference is switched on before copying so the copy starts active. The field is then
        // swapped for the copy, which Start and PreloadWeapons work on.
        loadingScreen.SetActive(true);
		loadingScreen = Instantiate (loadingScreen, Vector3.zero, Quaternion.identity);
        loadingScreen.GetComponent<LoadingUI>().progress = preloadProgress;
        loadingScreen.GetComponent<LoadingUI>().useOwnProgress = true;
    }

    /// <summary>
    /// Weapons 0 and 1 are always free. Any other weapon index unlocks once a level has been
    /// completed or the UNLOCKBOMB product is owned. Without a PurchaseManager, only the level
    /// check counts.
    /// </summary>
    public bool GetToolUnlocked(int weaponIdx)
    {
        if(weaponIdx == 0 || weaponIdx == 1) {
            return true;
        }
        return GameManager.GetInstance().HasLevelBeenCompleted() || (purchaseManager && purchaseManager.IsPurchased(ProductId.UNLOCKBOMB));
    }

    /// <summary>
    /// Rechecks every button's lock, then rebuilds the current selection so a new purchase applies
    /// to the held tool.
    /// </summary>
    public void RefreshPurchaseState()
    {
        foreach (WeaponButton weaponButton in weaponButtons)
        {
            weaponButton.SetLocked(!GetToolUnlocked(weaponButton.WeaponIndex));
        }

        FireSelectionChanged(buttonIndex);
    }

    // Update is called once per frame
    public void Update()
    {

        RectTransform bbRect = buttonBar.GetComponent<RectTransform>();
        iPhoneXInset insetCtrl = buttonBar.GetComponent<iPhoneXInset>();
        float inset = insetCtrl ? insetCtrl.inset.x : 0;
        float insetSizeDelta = insetCtrl ? insetCtrl.sizeDelta.x : 0;
        // In landscape the bar is shifted right and narrowed by the iPhoneXInset values when that
        // component is present. In portrait those values are not applied.
        if (Screen.width > Screen.height)
        {
            bbRect.sizeDelta = new Vector2(-160 - insetSizeDelta, bbRect.sizeDelta.y);
            bbRect.anchoredPosition = new Vector2(110 + inset, bbRect.anchoredPosition.y);
        } else
        {
            bbRect.sizeDelta = new Vector2(-110, bbRect.sizeDelta.y);
            bbRect.anchoredPosition = new Vector2(110, bbRect.anchoredPosition.y);
        }
        float cellSize = buttonBar.GetComponent<GridLayoutGroup>().cellSize.x;
        float spacing = buttonBar.GetComponent<GridLayoutGroup>().spacing.x+2;
        // Number of cells that fit after a 10-unit margin and one reserved cell. For example,
        // width 600, cell 80 and spacing 8 (counted as 10) give floor(500 / 90) = 5.
        weaponButtonsLength = Mathf.FloorToInt((bbRect.rect.width-10 - cellSize - spacing) / (cellSize + spacing));
        if(weaponButtonsLength > weaponButtons.Length)
        {
            weaponButtonsLength = weaponButtons.Length;
        }
        for (int i = 0; i < weaponButtons.Length; i++)
        {
            WeaponButton weaponButton = weaponButtons[i];
            if(i < weaponButtonsLength)
            {
                weaponButton.gameObject.SetActive(true);
            } else
            {
                weaponButton.gameObject.SetActive(false);
            }
        }
        // If a narrower bar has just hidden the selected button, selection falls back to the first
        // button.
        if (buttonIndex >= weaponButtonsLength)
        {
            FireSelectionChanged(0);
        }

        // VR weapon up/down step only through the visible buttons. From -1, either press lands on
        // 0.
        if (VRControllerTracker.GetWeaponUpDown())
        {
            FireSelectionChanged(Mathf.Clamp(buttonIndex + 1, 0, weaponButtonsLength - 1));
        }
        if (VRControllerTracker.GetWeaponDownDown())
        {
            FireSelectionChanged(Mathf.Clamp(buttonIndex - 1, 0, weaponButtonsLength - 1));
        }
        // Left/right change which weapon the selected button holds. While the bar is expanded,
        // HandleVRInput also reads these presses to change time.
        if (VRControllerTracker.GetWeaponLeftDown())
        {
            OnLeftArrow();
        }
        if (VRControllerTracker.GetWeaponRightDown())
        {
            OnRightArrow();
        }
        HandleVRInput();

        // Each button's key selects that button by position, including buttons hidden this frame.
        for (int i = 0; i < weaponButtons.Length; i++)
        {
            if (Input.GetKeyDown(weaponButtons[i].buttonKeyCode))
            {
                FireSelectionChanged(i);
            }
        }
        

        // Holding both mouse buttons with no touches fires with the growing hold time each frame,
        // while the fire button's ControlUI is disabled. On release the control is re-enabled and
        // a single 0 is sent.
        if (Input.touchCount == 0 && Input.GetMouseButton(1) && Input.GetMouseButton(0))
        {
            fireButton.GetComponent<ControlUI>().enabled = false;
            doubleMouseTime += Time.deltaTime;
            OnFire(doubleMouseTime);
        } else if (doubleMouseTime != 0)
        {
            fireButton.GetComponent<ControlUI>().enabled = true;
            doubleMouseTime = 0;
            OnFire(doubleMouseTime);
        }
        // Keeps the slider in step with the time scale each frame, as its square root.
        timeSlider.value = MapToTimeSlider(Time.timeScale);

        // The ad panel takes the banner height reported for the current ad state, or 0 when there
        // is no PurchaseManager.
        int adHeight = 0;
        if(purchaseManager != null) {
            adHeight = AdAdapter.GetAdMobHeight(purchaseManager.ShowAds());
        }
        adPanel.GetComponent<LayoutElement>().preferredHeight = adHeight;
    }

    public void FireSelectionChanged(int buttonIndex)
    {
        if (buttonIndex == -1)
        {
            return;
        }
        // The click sound plays only when moving from one selected button to a different one, not
        // on the first selection or a reselect.
        if (this.buttonIndex != -1 && this.buttonIndex != buttonIndex)
        {
            GetComponent<AudioSource>().PlayOneShot(buttonSound, 1);
        }
        this.buttonIndex = buttonIndex;

        foreach (WeaponButton weaponButton in weaponButtons)
        {
            weaponButton.isSelected = false;
        }
        weaponButtons[buttonIndex].isSelected = true;
        

        // Only a tool still parented under the main camera counts as the held copy and is
        // destroyed. The prefab is then looked up through the button's WeaponIndex.
        if (currentTool && currentTool.transform.IsChildOf(Camera.main.transform))
        {
            Destroy(currentTool.gameObject);
        }
        SteamVRTool selectedWeapon = weaponList[weaponButtons[buttonIndex].WeaponIndex];

        if (toolMenuUi)
        {
            toolMenuUi.SetToolName(selectedWeapon.uiName);
            toolMenuUi.SetToolDesc(selectedWeapon.uiDesc);
        }

        // The lock is rechecked here so a selection made after a purchase or level completion
        // picks it up.
        weaponButtons[buttonIndex].SetLocked(!GetToolUnlocked(weaponButtons[buttonIndex].WeaponIndex));
        if (!weaponButtons[buttonIndex].GetLocked())
        {
            GameObject newTool = InstantiateTool(selectedWeapon.gameObject);
            // The hold offset of 0.1 right, -0.2 up and 0.5 forward is scaled by the tool's own
            // local scale. With scale 2 it becomes (0.2, -0.4, 1.0).
            newTool.transform.localPosition = Vector3.Scale(newTool.transform.localScale, (0.5f * Vector3.forward) + (0.1f * Vector3.right) - (0.2f * Vector3.up));
            newTool.transform.localEulerAngles = selectedWeapon.grabNoVRRotation;
            currentTool = newTool.GetComponent<SteamVRTool>();
            currentTool.gameObject.SetActive(true);
            // Adjust the grab offset after instantiation
            newTool.transform.localPosition += Vector3.Scale(newTool.transform.localScale, currentTool.grabNoVROffset);
            if (toolMenuUi)
            {
                toolMenuUi.SetLocked(false);
            }
        } else
        {
            if (toolMenuUi)
            {
                toolMenuUi.SetLocked(true);
            }
        }

        UpdateWeaponExpander();
    }

    /// <summary>
    /// Sends a fire value to the held tool under its fireMessage name, but only when the value
    /// differs from the previous one. lastTriggerVal updates even with no tool held, so an
    /// identical next value is dropped after a reselect too.
    /// </summary>
    public void OnFire(float buttonTime)
    {
        if (buttonTime != lastTriggerVal)
        {
            if (currentTool && currentTool.transform.IsChildOf(Camera.main.transform))
            {
                currentTool.gameObject.SendMessage(currentTool.fireMessage, buttonTime, SendMessageOptions.DontRequireReceiver);
            }
            lastTriggerVal = buttonTime;
        }
    }

    public void OnWeaponExpander()
    {
        // Toggling clears the held VR flags, so a press held across the toggle does not keep
        // moving time.
        weaponBarExpanded = !weaponBarExpanded;
        ResetVRInput();
        UpdateWeaponExpander();
    }

    /// <summary>
    /// When expanded, the fire button is hidden and the crosshair is left as it was. When
    /// collapsed, the fire button and crosshair follow the held tool's flags and the tool menu
    /// closes.
    /// </summary>
    void UpdateWeaponExpander()
    {
        if (weaponBarExpanded)
        {
            fireButton.SetActive(false);
        }
        else
        {
            if (currentTool && currentTool.showFireButton)
            {
                fireButton.SetActive(true);
            }
            else
            {
                fireButton.SetActive(false);
            }
            if (currentTool && currentTool.showCrosshair)
            {
                crossHair.SetActive(true);
            }
            else
            {
                crossHair.SetActive(false);
            }
            if (toolMenuUi)
            {
                toolMenuUi.gameObject.SetActive(false);
            }
        }
    }

    public void OnDot()
    {
        if (toolMenuUi)
        {
            toolMenuUi.gameObject.SetActive(!toolMenuUi.gameObject.activeSelf);
        }
    }
    
    /// <summary>
    /// Only buttons after the first can change weapon. Stepping down to 0 wraps to the last weapon,
    /// so with five weapons index 1 goes to 0 and then 4. The sprite is then reloaded by weapon
    /// name, the list saved and the tool rebuilt.
    /// </summary>
    public void OnLeftArrow()
    {
        if(buttonIndex >= 1)
        {
            weaponButtons[buttonIndex].WeaponIndex--;
            if (weaponButtons[buttonIndex].WeaponIndex == 0)
            {
                weaponButtons[buttonIndex].WeaponIndex = weaponList.Length-1;
            }
            weaponButtons[buttonIndex].WeaponSprite = Resources.Load<Sprite>("weapon_" + weaponList[weaponButtons[buttonIndex].WeaponIndex].name.ToLowerInvariant());
            SaveButtonList();
            FireSelectionChanged(buttonIndex);
        }
    }

    public void OnRightArrow()
    {
        if (buttonIndex >= 1)
        {
            weaponButtons[buttonIndex].WeaponIndex++;
            // Stepping past the last weapon wraps to 1, never 0. With five weapons, index 4 goes
            // to 5 and then 1.
            if (weaponButtons[buttonIndex].WeaponIndex == weaponList.Length)
            {
                weaponButtons[buttonIndex].WeaponIndex = 1;
            }
            weaponButtons[buttonIndex].WeaponSprite = Resources.Load<Sprite>("weapon_" + weaponList[weaponButtons[buttonIndex].WeaponIndex].name.ToLowerInvariant());
            SaveButtonList();
            FireSelectionChanged(buttonIndex);
        }
    }

    // Called every time the time slider is changed
    public void OnTimeSlider()
    {
        // A value the VR input wrote keeps the scale it set; the player's own move sets it and the resting scale.
        if(vrIgnoreTimeslider)
        {
            vrIgnoreTimeslider = false;
        } else
        {
            // The slider value maps through MapFromTimeSlider, and the result also becomes the VR
            // resting scale.
            Time.timeScale = MapFromTimeSlider(timeSlider.value);
            vrTimescale = MapFromTimeSlider(timeSlider.value);
        }
    }
    
    // The tool menu's buy button on a locked tool; its product tag (for example "UNLOCKBOMB") is set in the scene.
    public void OnBuyTool(string productTag)
    {
        // The preview shows the selected button's weapon name and no images.
        SwitchToPreview(GetWeapon(buttonIndex).uiName, productTag, new ItemPackImage[0]);
    }

    SteamVRTool GetWeapon(int buttonIdx)
    {
        return weaponList[weaponButtons[buttonIdx].WeaponIndex];
    }

    GameObject InstantiateTool(GameObject toolPrefab)
    {
        // Parents the copy to the main camera and disables the colliders that
        // GetComponentsInChildren finds on it.
        GameObject instance = Instantiate(toolPrefab, Camera.main.transform);
        Collider[] cols = instance.GetComponentsInChildren<Collider>();
        foreach (Collider col in cols)
        {
            col.enabled = false;
        }
        return instance;
    }

    /// <summary>
    /// Each weapon is instantiated under the camera for one frame and then destroyed. With four
    /// weapons, progress rises by 0.025 per weapon, from 0.9 to 1.0. Afterwards the loading screen
    /// is removed, the saved buttons are restored and the first button is selected, which is the
    /// first time buttonIndex leaves -1.
    /// </summary>
    IEnumerator PreloadWeapons()
    {
        print("preloading weapons");
        foreach (SteamVRTool weapon in weaponList)
        {
            GameObject tool = Instantiate(weapon.gameObject, Camera.main.transform);
            tool.transform.localPosition = (0.5f * Vector3.forward) + (0.1f * Vector3.right) - (0.2f * Vector3.up);

            yield return 0;
            preloadProgress += (1.0f / weaponList.Length) * 0.1f;
            loadingScreen.GetComponent<LoadingUI>().SetProgress(preloadProgress);
            Destroy(tool.gameObject);
        }
        preloading = false;
        loadingScreen.SetActive(false);
        Destroy(loadingScreen);
        print("preloading weapons done");
        LoadButtonList();
        FireSelectionChanged(0);
    }

    void SwitchToPreview(string itemTitle, string productTag, ItemPackImage[] previewImages)
    {
        // A preview copy is filled with the product, title and images and handed to PushGUI, with
        // this object as the screen to return to. The copy made here is destroyed right after.
        GameObject itemPreview2 = Instantiate(itemPreview, Vector3.zero, Quaternion.identity);
        ItemPreviewUI iPreview = itemPreview2.GetComponent<ItemPreviewUI>();
        iPreview.productId = ProductId.GetProductId(productTag);
        iPreview.itemTitle = itemTitle;
        iPreview.itemImages = previewImages;
        iPreview.previousGui = gameObject;
        iPreview.PushGUI(gameObject, itemPreview2);

        Destroy(itemPreview2);
    }

    /// <summary>
    /// Slot 0 is forced to weapon 0 and slot 1 to weapon 1, and any later slot saved as 0 or 1
    /// becomes 2, so a saved [3, 4, 1, 5] loads as [0, 1, 2, 5]. The saved array must be no longer
    /// than weaponButtons, and its indices must be below weaponList.Length.
    /// </summary>
    void LoadButtonList()
    {
        int[] buttons = GameManager.GetInstance().GetWeaponButtons();

        for (int i = 0; i < buttons.Length;i++)
        {
            int index = buttons[i];
            if(i == 0)
            {
                index = 0; // Always pick laser first
            }
            if(i == 1)
            {
                index = 1; // Always pick cursor second
            }
            if(i > 1 && index <= 1)
            {
                index = 2; // Never pick laser or cursor later in the list
            }
            weaponButtons[i].WeaponIndex = index;
            weaponButtons[i].WeaponSprite = Resources.Load<Sprite>("weapon_" + weaponList[index].name.ToLowerInvariant());
        }
    }

    /// <summary>
    /// Stores each button's weapon index in button order for LoadButtonList to read back.
    /// </summary>
    void SaveButtonList()
    {
        int[] buttons = new int[weaponButtons.Length];
        for(int i=0;i< weaponButtons.Length;i++)
        {
            buttons[i] = weaponButtons[i].WeaponIndex;
        }
        GameManager.GetInstance().SetWeaponButtons(buttons);
    }

    /// <summary>
    /// Squares the slider value and snaps anything above 0.9 to full speed: 0.5 gives 0.25, and
    /// 0.96 gives 0.9216 and so 1.0.
    /// </summary>
    float MapFromTimeSlider(float timeSliderVal)
    {
        float timeScale = timeSliderVal * timeSliderVal;
        if(timeScale > 0.9f)
        {
            timeScale = 1.0f;
        }
        return timeScale;
    }

    /// <summary>
    /// Undoes the squaring, so a scale of 0.25 shows as 0.5. It does not undo the snap, so a scale
    /// of 1 shows as 1.
    /// </summary>
    float MapToTimeSlider(float timeScale)
    {
        return Mathf.Sqrt(timeScale);
    }

    /// <summary>
    /// The top trigger fires 1 on press and 0 on release whether or not the bar is expanded. Only
    /// while the bar is expanded do presses also control time, using unscaled time so the rates
    /// hold even at scale 0.
    /// </summary>
    void HandleVRInput()
    {
        if (VRControllerTracker.GetTopTriggerDown())
        {
            OnFire(1);
        }
        if (VRControllerTracker.GetTopTriggerUp())
        {
            OnFire(0);
        }
        
        if (weaponBarExpanded)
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
            // Holding right or left moves the scale by 0.75 per real second within 0 to 1, and the
            // result becomes the new resting scale.
            if (vrTimeRightDown)
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale + 0.75f * Time.unscaledDeltaTime, 0.0f, 1.0f);
                vrIgnoreTimeslider = true;
                timeSlider.value = MapToTimeSlider(Time.timeScale);
                vrTimescale = Time.timeScale;
            }
            if (vrTimeLeftDown)
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale - 0.75f * Time.unscaledDeltaTime, 0.0f, 1.0f);
                vrIgnoreTimeslider = true;
                timeSlider.value = MapToTimeSlider(Time.timeScale);
                vrTimescale = Time.timeScale;
            }
            // Holding the trigger ramps the scale up toward 1 and never below the resting scale.
            // On release, time falls back at 1.5 per second. From a resting 0.2, one second held
            // gives 0.95, and release returns it to 0.2 in 0.5 seconds.
            if (vrTriggerDown)
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale + 0.75f * Time.unscaledDeltaTime, vrTimescale, 1.0f);
                vrIgnoreTimeslider = true;
                timeSlider.value = MapToTimeSlider(Time.timeScale);
            }
            else
            {
                if (Time.timeScale != vrTimescale)
                {
                    Time.timeScale = Mathf.Clamp(Time.timeScale - 1.5f * Time.unscaledDeltaTime, vrTimescale, 1.0f);
                    vrIgnoreTimeslider = true;
                    timeSlider.value = MapToTimeSlider(Time.timeScale);
                }
            }
            // A write that left the slider's value unchanged called no OnTimeSlider, so the flag is cleared here.
            vrIgnoreTimeslider = false;
        }
    }

    /// <summary>
    /// Drops any held left, right or trigger state.
    /// </summary>
    void ResetVRInput()
    {
        vrTriggerDown = false;
        vrTimeLeftDown = false;
        vrTimeRightDown = false;
    }

}
