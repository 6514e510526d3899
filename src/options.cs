/*
 * Runs the settings screen and keeps every option in a static field, so other code can read
 * bindings, volumes, sensitivity, resolution and pathfinding mode without a reference to this
 * component. Awake calls dataController.loadOptionsData and then pushes the values into the UI:
 * canvas scale, screen resolution, slider handles, percentage labels, key labels and toggle
 * markers. UI buttons call the public methods. Most of these change a static and refresh its
 * marker or label at once. Slider and rebind clicks only set flags, and Update does the work each
 * frame while a flag is set. Within this class, saving happens only in confirmOptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class options : MonoBehaviour
{
    /// <summary>
    /// Current key bindings. Each one's place in this list is its ID for rebindKey, changeKey and
    /// keycodeText, from moveLeft at 0 to toggleTradeAirlock at 21. The same defaults are written
    /// again in resetDefaultBindings and in optionsData, so a changed default has to change in all
    /// three.
    /// </summary>
    public static KeyCode moveLeft = KeyCode.A;
     public static KeyCode moveRight = KeyCode.D;
     public static KeyCode moveUp = KeyCode.W;
     public static KeyCode moveDown = KeyCode.S;
     public static KeyCode secondarymoveLeft = KeyCode.LeftArrow;
     public static KeyCode secondarymoveRight = KeyCode.RightArrow;
     public static KeyCode secondarymoveUp = KeyCode.UpArrow;
     public static KeyCode secondarymoveDown = KeyCode.DownArrow;
     public static KeyCode zoom = KeyCode.Z;
     public static KeyCode downLayer = KeyCode.Period;
     public static KeyCode upLayer = KeyCode.Comma;
     public static KeyCode secondarydownLayer = KeyCode.Greater;
     public static KeyCode secondaryupLayer = KeyCode.Less;
     public static KeyCode homeKey = KeyCode.H;
     public static KeyCode pause = KeyCode.Space;
     public static KeyCode speedup = KeyCode.Equals;
     public static KeyCode slowdown = KeyCode.Minus;
     public static KeyCode buildkey = KeyCode.B;
     public static KeyCode salvagekey = KeyCode.V;
     public static KeyCode cancelkey = KeyCode.X;
     public static KeyCode rotateKey = KeyCode.R;
     public static KeyCode toggleTradeAirlock = KeyCode.T;

    /// <summary>
    /// Volumes are fractions from 0 to 1. The sliders store percent*0.01, and Awake places each
    /// handle at that fraction of the track.
    /// </summary>
    public static float masterVolume = 0.5f;
    public static float soundVolume = 0.5f;
    public static float musicVolume = 0.5f;
    /// <summary>
    /// Canvas scale factor. changeUIScale moves the marker only for 0.75, 1, 1.25, 1.5, 2 and 3.
    /// </summary>
    public static float UIScale = 1f;

    /// <summary>
    /// Follows whether the options menu is open; in this class only toggleMenu sets it.
    /// </summary>
    public static bool inSettings = false;

    /// <summary>
    /// The slider can produce values from 0.05 at the left end to 0.55 at the right end.
    /// </summary>
    public static float cameraSensitivity = 0.4f;
    /// <summary>
    /// Pixel size passed to Screen.SetResolution. The default equals preset 1, which is also
    /// resolutionSetting's default.
    /// </summary>
    public static Vector2Int resolution = new Vector2Int(2464, 1536);
    /// <summary>
    /// Preset index: 0, 1 and 2 are fixed sizes, and 3 reads the custom width and height fields. It
    /// also indexes resButtons, so it must stay within that array.
    /// </summary>
    public static int resolutionSetting = 1;
    public static bool fullscreen = false;
    public static bool simplerPathfinding = false;

    /// <summary>
    /// Holds the running countdown enumerator so it can be stopped by reference.
    /// </summary>
    public IEnumerator resolutionTimer;
    public GameObject timerMenu;
    public Text timer;
    public InputField customHeight, customWidth;

    /// <summary>
    /// Binding ID that the next detected key is written to; rebindKey sets it.
    /// </summary>
    int changingKeyID;
    bool detectingKeyPress = false;
    public GameObject waitingForKeyPress;

    public Transform[] scaleButtons;
    public Transform scaleMarker;
    public GameObject visualMenu, audioMenu, generalMenu, keybindingMenu;
    public Text[] keycodeText;
    public GameObject menu;
    /// <summary>
    /// Set in Awake to the instance that woke, as a static handle for other code.
    /// </summary>
    public static options self;
    /// <summary>
    /// Menu shown again when this one closes. toggleMenu sets it, and cancelOptions and
    /// confirmOptions reuse it.
    /// </summary>
    [HideInInspector]
    public GameObject backMenu;
    public CanvasScaler CScaler;
     
    public Transform camSlider, camSliderL, camSliderR;
    public Transform volumeL, volumeR;
    public Transform masterSlider, soundSlider, musicSlider;
    public Text camSensitivityText, masterText, soundText, musicText;
    /// <summary>
    /// Update acts on at most one drag per frame, checking camera, then master, music and sound in
    /// that order.
    /// </summary>
    bool draggingCamSlider = false;
    bool dragMaster = false;
    bool dragSound = false;
    bool dragMusic = false;

    public Transform[] resButtons;
    public Transform resMarker;
    public GameObject fullscreenMarker;
    public GameObject pathfindingMarker;

    private void Awake()
    {
        self = this;

        // Runs before the UI is refreshed, so any values it sets reach the sliders and labels
        // below.
        dataController.loadOptionsData();

        changeUIScale(UIScale);
        // Applies the stored preset. changeResolution also moves the resolution marker and calls
        // Screen.SetResolution.
        setResolutionOptions();
        fullscreenMarker.SetActive(fullscreen);

        setResMarkerPos();

        // Maps sensitivity back to a 0..1 fraction of the slider track, the inverse of the drag
        // formula in Update. The default 0.4 gives 0.4/0.5-0.1 = 0.7, so the handle starts at 70%
        // of the track.
        float fraction = (cameraSensitivity / 0.5f) - 0.1f;
        Vector3 sliderPos = camSlider.position;
        sliderPos.x = camSliderL.position.x + ((camSliderR.position.x - camSliderL.position.x) * fraction);
        camSlider.position = sliderPos;
        // Shows sensitivity/0.5 as a percentage like the drag code; the default 0.4 reads 80%.
        camSensitivityText.text = (int)((cameraSensitivity / 0.5f) * 100f) + "%";



        // All three volume sliders share one track, volumeL to volumeR, so the stored fraction
        // maps straight to a handle position; 0.5 puts the handle halfway.
        fraction = masterVolume;
        sliderPos = masterSlider.position;
        sliderPos.x = volumeL.position.x + ((volumeR.position.x - volumeL.position.x) * fraction);
        masterSlider.position = sliderPos;
        masterText.text = (int)(masterVolume * 100f) + "%";

        fraction = musicVolume;
        sliderPos = musicSlider.position;
        sliderPos.x = volumeL.position.x + ((volumeR.position.x - volumeL.position.x) * fraction);
        musicSlider.position = sliderPos;
        musicText.text = (int)(musicVolume * 100f) + "%";

        fraction = soundVolume;
        sliderPos = soundSlider.position;
        sliderPos.x = volumeL.position.x + ((volumeR.position.x - volumeL.position.x) * fraction);
        soundSlider.position = sliderPos;
        soundText.text = (int)(soundVolume * 100f) + "%";

        setKeytexts();
        // Passing false skips the flip and only syncs the marker with the loaded value.
        toggleSimplePathfinding(toggle: false);
    }

    /// <summary>
    /// Acts only while preset 3 is selected. It starts the five-second revert countdown and then
    /// applies the typed width and height, so the new size reverts unless confirmResolution runs in
    /// time.
    /// </summary>
    public void setCustomResolution()
    {
        if (resolutionSetting == 3)
        {
            // A countdown still running from an earlier apply is stopped, so it cannot revert a
            // resolution confirmed later.
            if (resolutionTimer != null) StopCoroutine(resolutionTimer);
            resolutionTimer = null;
            // Creates a fresh enumerator each time so confirmResolution can stop exactly the
            // countdown started here.
            resolutionTimer = resolutionTimeout();
            StartCoroutine(resolutionTimer);
            setResolutionOptions();
        }
    }

    /// <summary>
    /// Stops the pending revert and hides the countdown. It then applies the current preset again,
    /// and for preset 3 that re-reads the input fields.
    /// </summary>
    public void confirmResolution()
    {
        StopCoroutine(resolutionTimer);
        timerMenu.SetActive(false);
        setResolutionOptions();
    }

    /// <summary>
    /// Shows the countdown. If nothing stops it, it falls back to preset 1 (2464x1536), not to
    /// whichever setting was active before the custom size.
    /// </summary>
    IEnumerator resolutionTimeout()
    {
        timerMenu.SetActive(true);
        timer.text = "5";
        // Counts 4, 3, 2, 1, 0 after the initial "5", so five one-second waits pass before
        // reverting.
        for (int i = 4; i > -1; i--)
        {
            yield return new WaitForSeconds(1);
            timer.text = i.ToString();
        }
        timerMenu.SetActive(false);
        resolutionSetting = 1;
        setResolutionOptions();
    }

    /// <summary>
    /// Fills the labels in binding-ID order, so keycodeText has to follow the same order as the
    /// cases in changeKey.
    /// </summary>
    void setKeytexts()
    {
        keycodeText[0].text = moveLeft.ToString();
        keycodeText[1].text = moveRight.ToString();
        keycodeText[2].text = moveUp.ToString();
        keycodeText[3].text = moveDown.ToString();
        keycodeText[4].text = secondarymoveLeft.ToString();
        keycodeText[5].text = secondarymoveRight.ToString();
        keycodeText[6].text = secondarymoveUp.ToString();
        keycodeText[7].text = secondarymoveDown.ToString();
        keycodeText[8].text = zoom.ToString();
        keycodeText[9].text = downLayer.ToString();
        keycodeText[10].text = upLayer.ToString();
        keycodeText[11].text = secondarydownLayer.ToString();
        keycodeText[12].text = secondaryupLayer.ToString();
        keycodeText[13].text = homeKey.ToString();
        keycodeText[14].text = pause.ToString();
        keycodeText[15].text = speedup.ToString();
        keycodeText[16].text = slowdown.ToString();
        keycodeText[17].text = buildkey.ToString();
        keycodeText[18].text = salvagekey.ToString();
        keycodeText[19].text = cancelkey.ToString();
        keycodeText[20].text = rotateKey.ToString();
        keycodeText[21].text = toggleTradeAirlock.ToString();
    }

    void Update()
    {
        if (detectingKeyPress)
        {
            // Scans every KeyCode each frame while waiting. The first held key in enum order sets
            // the binding.
            foreach (KeyCode kcode in Enum.GetValues(typeof(KeyCode))) 
            {
                if (Input.GetKey(kcode))
                {
                    // changeKey uses the changingKeyID set by rebindKey. The flag is cleared
                    // straight after, so one press binds only one key.
                    changeKey(kcode);
                    detectingKeyPress = false;
                    waitingForKeyPress.SetActive(false);
                    break;
                }
            }
        }
        // Input.mousePosition.x is compared directly with the x of the end transforms, and the
        // handle moves only horizontally.
        if (draggingCamSlider)
        {
            Vector3 sliderPos = camSlider.position;
            // Clamps the handle to the track so percent stays within 0..100.
            if (Input.mousePosition.x > camSliderR.position.x)
            {
                sliderPos.x = camSliderR.position.x;
            } 
            else
            {
                if (Input.mousePosition.x < camSliderL.position.x)
                {
                    sliderPos.x = camSliderL.position.x;
                } else
                {
                    sliderPos.x = Input.mousePosition.x;
                }
            }
            
            // percent is the handle's distance from the right end as a percent of the track, from 0 at
            // the right to 100 at the left.
            float percent = (camSliderR.position.x - sliderPos.x) / ((camSliderR.position.x - camSliderL.position.x)/100f);
            camSlider.position = sliderPos;

            // Sensitivity runs from 0.5*1.1 = 0.55 at the right end down to 0.5*0.1 = 0.05 at the
            // left end. At the midpoint (percent = 50) it is 0.3.
            cameraSensitivity = 0.5f*(1.1f - percent*0.01f);

            // The label shows sensitivity divided by 0.5: 110% at the right end and 10% at the
            // left.
            camSensitivityText.text = (int)((1.1f - percent*0.01f) * 100f) + "%";

        } else if (dragMaster)
        {
            // Same clamp as the camera slider, but against the shared volume track.
            Vector3 sliderPos = masterSlider.position;
            if (Input.mousePosition.x > volumeR.position.x)
            {
                sliderPos.x = volumeR.position.x;
            }
            else if (Input.mousePosition.x < volumeL.position.x)
            {
                sliderPos.x = volumeL.position.x;
            }
            else
            {
                sliderPos.x = Input.mousePosition.x;
            }

            // percent is the handle's place on the track from the left end, so the volume runs from 0 to 1
            // left to right. At the midpoint it is 0.5 and reads 50%.
            float percent = (sliderPos.x - volumeL.position.x) / ((volumeR.position.x - volumeL.position.x) / 100f);
            masterSlider.position = sliderPos;

            // A handle three quarters of the way along gives percent 75, so masterVolume is 0.75.
            masterVolume = percent * 0.01f;
            // Calls UpdateVolume on the AudioHandler of UIPrefabs[3] on every frame of the drag,
            // not only on release.
            UIHandler.self.UIPrefabs[3].GetComponent<AudioHandler>().UpdateVolume();
            // The cast truncates, so a percent of 49.9 reads 49%.
            masterText.text = ((int)percent) + "%";

        } else if (dragMusic)
        {
            Vector3 sliderPos = musicSlider.position;
            if (Input.mousePosition.x > volumeR.position.x)
            {
                sliderPos.x = volumeR.position.x;
            }
            else if (Input.mousePosition.x < volumeL.position.x)
            {
                sliderPos.x = volumeL.position.x;
            }
            else
            {
                sliderPos.x = Input.mousePosition.x;
            }

            float percent = (sliderPos.x - volumeL.position.x) / ((volumeR.position.x - volumeL.position.x) / 100f);
            musicSlider.position = sliderPos;

            // Same mapping as the master slider.
            musicVolume = percent * 0.01f;
            UIHandler.self.UIPrefabs[3].GetComponent<AudioHandler>().UpdateVolume();
            musicText.text = (int)percent + "%";

        } else if (dragSound)
        {
            Vector3 sliderPos = soundSlider.position;
            if (Input.mousePosition.x > volumeR.position.x)
            {
                sliderPos.x = volumeR.position.x;
            }
            else if (Input.mousePosition.x < volumeL.position.x)
            {
                sliderPos.x = volumeL.position.x;
            }
            else
            {
                sliderPos.x = Input.mousePosition.x;
            }

            float percent = (sliderPos.x - volumeL.position.x) / ((volumeR.position.x - volumeL.position.x) / 100f);
            soundSlider.position = sliderPos;

            // Same mapping as the master slider.
            soundVolume = percent * 0.01f;
            UIHandler.self.UIPrefabs[3].GetComponent<AudioHandler>().UpdateVolume();
            soundText.text = (int)percent + "%";

        }
    }

    /// <summary>
    /// Hides all four panels, then shows the one for menuID: 0 visual, 1 audio, 2 general, 3
    /// keybinding. Any other ID leaves all four hidden.
    /// </summary>
    public void changeOptionsMenu(int menuID)
    {
        visualMenu.SetActive(false);
        audioMenu.SetActive(false);
        generalMenu.SetActive(false);
        keybindingMenu.SetActive(false);

        switch (menuID)
        {
            case 0:
                visualMenu.SetActive(true);
                break;
            case 1:
                audioMenu.SetActive(true);
                break;
            case 2:
                generalMenu.SetActive(true);
                break;
            case 3:
                keybindingMenu.SetActive(true);
                break;
        }
    }

    void setResMarkerPos()
    {
        resMarker.position = resButtons[resolutionSetting].position;
    }

    void setResolutionOptions()
    {
        changeResolution(resolutionSetting);
    }

    /// <summary>
    /// Buttons call this with the default true to flip the setting. Awake passes false to redraw
    /// the marker only.
    /// </summary>
    public void toggleSimplePathfinding(bool toggle = true)
    {
        if (toggle)
        {
            simplerPathfinding = !simplerPathfinding;
        }
        
        if (simplerPathfinding)
        {
            pathfindingMarker.SetActive(true);
        } else
        {
            pathfindingMarker.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the preset, turns it into pixels, moves the marker and applies the size with the
    /// current fullscreen flag. A setting other than 0 to 3 keeps the previous resolution.
    /// </summary>
    public void changeResolution(int setting)
    {
        resolutionSetting = setting;
        if (setting == 0)
        {
            resolution = new Vector2Int(2730, 1536);
        } else if (setting == 1)
        {
            resolution = new Vector2Int(2464, 1536);
        } else if (setting == 2)
        {
            resolution = new Vector2Int(3690, 2304);
        } else if (setting == 3)
        {
            int height, width;
            // If a field is empty or not a whole number, TryParse leaves that dimension at 0, and
            // the 0 is passed on to Screen.SetResolution.
            Int32.TryParse(customWidth.text, out width);
            Int32.TryParse(customHeight.text, out height);
            resolution = new Vector2Int(width, height);
        }
        setResMarkerPos();
        Screen.SetResolution(resolution.x, resolution.y, fullscreen);
    }

    /// <summary>
    /// Keeps the current size and changes only the fullscreen mode.
    /// </summary>
    public void toggleFullscreen()
    {
        fullscreen = !fullscreen;
        fullscreenMarker.SetActive(fullscreen);
        Screen.SetResolution(resolution.x, resolution.y, fullscreen);
    }

    /// <summary>
    /// camSliderDown/camSliderUp and volumeDown/volumeUp come in pairs, and Update reads the flags
    /// while they are set.
    /// </summary>
    public void camSliderDown()
    {
        draggingCamSlider = true;
    }

    public void camSliderUp()
    {
        draggingCamSlider = false;
    }

    /// <summary>
    /// Slider IDs are 0 master, 1 sound and 2 music, and volumeUp uses the same IDs. Any other
    /// value does nothing.
    /// </summary>
    public void volumeDown(int slider)
    {
        if (slider == 0)
        {
            dragMaster = true;
        }
        else if (slider == 1)
        {
            dragSound = true;
        }
        else if (slider == 2)
        {
            dragMusic = true;
        }
    }
    public void volumeUp(int slider)
    {
        if (slider == 0)
        {
            dragMaster = false;
        } else if (slider == 1)
        {
            dragSound = false;
        } else if (slider == 2)
        {
            dragMusic = false;
        }
    }

    /// <summary>
    /// Closes without saving. Values already written to the static fields stay in effect for the
    /// rest of this run.
    /// </summary>
    public void cancelOptions()
    {
        toggleMenu(backMenu);
    }

    /// <summary>
    /// Saves, then closes and returns to backMenu.
    /// </summary>
    public void confirmOptions()
    {
        dataController.saveOptionsData();
        toggleMenu(backMenu);
    }

    /// <summary>
    /// The scale factor is applied for any value, but the marker moves only on an exact match with
    /// one of the six scales below. Those values are exact in binary floating point, so == matches
    /// them reliably.
    /// </summary>
    public void changeUIScale(float scale)
    {
        UIScale = scale;
        CScaler.scaleFactor = UIScale;
        if (UIScale == 0.75f)
        {
            scaleMarker.position = scaleButtons[0].position;
        }
        else if (UIScale == 1f)
        {
            scaleMarker.position = scaleButtons[1].position;
        }
        else if (UIScale == 1.25f)
        {
            scaleMarker.position = scaleButtons[2].position;
        }
        else if (UIScale == 1.5f)
        {
            scaleMarker.position = scaleButtons[3].position;
        }
        else if (UIScale == 2f)
        {
            scaleMarker.position = scaleButtons[4].position;
        }
        else if (UIScale == 3f)
        {
            scaleMarker.position = scaleButtons[5].position;
        }
    }

    /// <summary>
    /// Flips the menu's active state and gives backToMenu the opposite state. Opening hides the
    /// calling menu, and closing brings it back. inSettings then follows the menu's new state.
    /// </summary>
    public void toggleMenu(GameObject backToMenu)
    {
        backMenu = backToMenu;
        menu.SetActive(!menu.activeSelf);
        backMenu.SetActive(!menu.activeSelf);
        inSettings = menu.activeSelf;
    }

    /// <summary>
    /// Only arms the capture; Update takes the key on a later frame.
    /// </summary>
    public void rebindKey(int keyID)
    {
        changingKeyID = keyID;
        detectingKeyPress = true;
        waitingForKeyPress.SetActive(true);
    }

    void changeKey(KeyCode key)
    {
        switch (changingKeyID)
        {
            case 0:
                moveLeft = key;
                break;
            case 1:
                moveRight = key;
                break;
            case 2:
                moveUp = key;
                break;
            case 3:
                moveDown = key;
                break;
            case 4:
                secondarymoveLeft = key;
                break;
            case 5:
                secondarymoveRight = key;
                break;
            case 6:
                secondarymoveUp = key;
                break;
            case 7:
                secondarymoveDown = key;
                break;
            case 8:
                zoom = key;
                break;
            case 9:
                downLayer = key;
                break;
            case 10:
                upLayer = key;
                break;
            case 11:
                secondarydownLayer = key;
                break;
            case 12:
                secondaryupLayer = key;
                break;
            case 13:
                homeKey = key;
                break;
            case 14:
                pause = key;
                break;
            case 15:
                speedup = key;
                break;
            case 16:
                slowdown = key;
                break;
            case 17:
                buildkey = key;
                break;
            case 18:
                salvagekey = key;
                break;
            case 19:
                cancelkey = key;
                break;
            case 20:
                rotateKey = key;
                break;
            case 21:
                toggleTradeAirlock = key;
                break;
        }
        // Refreshes only this one label, indexed by the same ID as the cases above.
        keycodeText[changingKeyID].text = key.ToString();
    }

    /// <summary>
    /// These values must match the field initializers. The labels are redrawn afterwards, but
    /// nothing is saved until confirmOptions.
    /// </summary>
    public void resetDefaultBindings()
    {
        moveLeft = KeyCode.A;
        moveRight = KeyCode.D;
        moveUp = KeyCode.W;
        moveDown = KeyCode.S;
        secondarymoveLeft = KeyCode.LeftArrow;
        secondarymoveRight = KeyCode.RightArrow;
        secondarymoveUp = KeyCode.UpArrow;
        secondarymoveDown = KeyCode.DownArrow;
        zoom = KeyCode.Z;
        downLayer = KeyCode.Period;
        upLayer = KeyCode.Comma;
        secondarydownLayer = KeyCode.Greater;
        secondaryupLayer = KeyCode.Less;
        homeKey = KeyCode.H;
        pause = KeyCode.Space;
        speedup = KeyCode.Equals;
        slowdown = KeyCode.Minus;
        buildkey = KeyCode.B;
        salvagekey = KeyCode.V;
        cancelkey = KeyCode.X;
        rotateKey = KeyCode.R;
        toggleTradeAirlock = KeyCode.T;

        setKeytexts();
    }

}
