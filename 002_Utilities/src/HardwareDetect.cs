/*
 * Start maps each preset name to its position in QualitySettings.names, reads the saved quality
 * code from GameManager and passes the matching index to SetGraphicsQuality. For the custom level,
 * SetGraphicsQuality pushes each saved custom parameter through the individual setters. Those
 * setters all edit one post-processing profile from GetPostProcessingProfile, which keeps the main
 * camera's first profile in a static field. The index properties are static and start at 0, so
 * they hold real values only after Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

/// <summary>
/// Resolves quality level indices by name, applies the saved preset or the custom post-processing
/// settings, sets the audio speaker mode and applies the saved fullscreen flag.
/// </summary>
public class HardwareDetect : MonoBehaviour
{
    /// <summary>
    /// Each index stays 0 until Start finds its name, so a preset whose name is absent from
    /// QualitySettings.names resolves to level 0.
    /// </summary>
    public static int SimpleIndex { get; private set; }
    public static int GoodIndex { get; private set; }
    public static int BeautifulIndex { get; private set; }
    public static int FantasticIndex { get; private set; }
    public static int UltimateIndex { get; private set; }
    public static int CustomIndex { get; private set; }

    /// <summary>
    /// First profile seen on the main camera. GetPostProcessingProfile compares against it so the
    /// editor clone is made only while the camera still holds this asset. Being static, it keeps
    /// its value across scenes.
    /// </summary>
    private static PostProcessingProfile oriProfile;

    // Determine if Screen size > 7 inch
    public static bool IsLargeScreen()
    {
        // Screen.dpi is 0 when unknown, which reports a small screen. The diagonal in inches is
        // pixel size over dpi: 1920x1080 at 300 dpi gives 6.4 by 3.6 inches, a diagonal of about
        // 7.34, so the result is true.
        if(Screen.dpi > 0)
        {
            float sizeX = Screen.width / Screen.dpi;
            float sizeY = Screen.height / Screen.dpi;
            float screenSize = Mathf.Sqrt(Mathf.Pow(sizeX, 2) + Mathf.Pow(sizeY, 2));
            if(screenSize >= 7f)
            {
                return true;
            }
        }

        return false;
    }

    // Use this for initialization
    protected void Start()
    {
        print("Device: " + SystemInfo.deviceModel + " Graphics Api: " + SystemInfo.graphicsDeviceVersion);
        // Names are compared exactly and case-sensitively; if a name appears twice, the later
        // index wins.
        for(int i=0;i < QualitySettings.names.Length;i++)
        {
            if (QualitySettings.names[i] == "Simple")
                SimpleIndex = i;
            if (QualitySettings.names[i] == "Good")
                GoodIndex = i;
            if (QualitySettings.names[i] == "Beautiful")
                BeautifulIndex = i;
            if (QualitySettings.names[i] == "Fantastic")
                FantasticIndex = i;
            if (QualitySettings.names[i] == "Ultimate")
                UltimateIndex = i;
            if (QualitySettings.names[i] == "Custom")
                CustomIndex = i;
        }

        // Set saved graphics quality
        switch (GameManager.GetInstance().GetGraphicsQuality())
        {
            // Saved codes 0 to 4 pick the presets in order and 99 picks the custom level; any
            // other code leaves the current quality level unchanged.
            case 0:
                SetGraphicsQuality(SimpleIndex);
              break;
            case 1:
                SetGraphicsQuality(GoodIndex);
                break;
            case 2:
                SetGraphicsQuality(BeautifulIndex);
                break;
            case 3:
                SetGraphicsQuality(FantasticIndex);
                break;
            case 4:
                SetGraphicsQuality(UltimateIndex);
                break;
            case 99:
                SetGraphicsQuality(CustomIndex);
                break;
        }

        // AudioConfiguration is a struct copy, so the edited speakerMode only takes effect once it
        // is passed to AudioSettings.Reset.
        AudioConfiguration config = AudioSettings.GetConfiguration();
        config.speakerMode = AudioSettings.driverCapabilities;
        print("Audio speaker mode set to " + config.speakerMode);
        AudioSettings.Reset(config);

        // The coroutine runs here only for a saved fullscreen flag; a saved windowed flag is not
        // applied at startup.
        if(GameManager.GetInstance().GetFullscreen())
        {
            RefreshFullscreen();
        }
    }

    public static void SetGraphicsMSAA(int antiAlias)
    {
        QualitySettings.antiAliasing = antiAlias;
    }

    /// <summary>
    /// A value of 0 disables the anti-aliasing model, 1 selects FXAA, and any other value,
    /// including 2 or a negative number, selects TAA. The settings value is copied, edited and
    /// assigned back, because editing the copy alone would not reach the profile.
    /// </summary>
    public static void SetGraphicsAntiAliasing(int aa)
    {
        PostProcessingProfile pp = GetPostProcessingProfile();

        if (aa == 0)
        {
            pp.antialiasing.enabled = false;
        }
        else
        {
            pp.antialiasing.enabled = true;
            var aaSetting = pp.antialiasing.settings;
            aaSetting.method = (aa == 1 ? AntialiasingModel.Method.Fxaa : AntialiasingModel.Method.Taa);
            pp.antialiasing.settings = aaSetting;
        }
    }

    public static void SetGraphicsBloom(bool isOn)
    {
        PostProcessingProfile pp = GetPostProcessingProfile();

        pp.bloom.enabled = isOn;
    }

    public static void SetGraphicsSSAO(bool isOn)
    {
        PostProcessingProfile pp = GetPostProcessingProfile();

        pp.ambientOcclusion.enabled = isOn;
    }

    public static void SetGraphicsHDR(bool isOn)
    {
        PostProcessingProfile pp = GetPostProcessingProfile();

        // The HDR flag switches the profile's color grading model.
        pp.colorGrading.enabled = isOn;
    }

    public static void SetGraphicsEyeAdapt(bool isOn)
    {
        PostProcessingProfile pp = GetPostProcessingProfile();

        pp.eyeAdaptation.enabled = isOn;
    }

    public static void SetCustomGraphicsQuality()
    {
        SetGraphicsQuality(CustomIndex);
    }

    /// <summary>
    /// For the custom index, the saved custom parameters are reapplied on every call, even when
    /// that level is already active; a stored 1 turns an effect on and any other value turns it
    /// off. For any other index, a call for the level already active returns at once and skips the
    /// overrides below.
    /// </summary>
    public static void SetGraphicsQuality(int quality)
    {
        int lastQuality = QualitySettings.GetQualityLevel();
        if(quality == CustomIndex)
        {
            if (lastQuality != quality)
            {
                QualitySettings.SetQualityLevel(quality, true);
            }

            SetGraphicsMSAA(GameManager.GetInstance().GetCustomGraphicsParameter("MSAA"));

            SetGraphicsAntiAliasing(GameManager.GetInstance().GetCustomGraphicsParameter("AntiAliasing"));
            SetGraphicsBloom((GameManager.GetInstance().GetCustomGraphicsParameter("Bloom") == 1 ? true : false));
            SetGraphicsSSAO((GameManager.GetInstance().GetCustomGraphicsParameter("SSAO") == 1 ? true : false));
            SetGraphicsHDR((GameManager.GetInstance().GetCustomGraphicsParameter("HDR") == 1 ? true : false));
            SetGraphicsEyeAdapt((GameManager.GetInstance().GetCustomGraphicsParameter("EyeAdapt") == 1 ? true : false));
        }
        else if(lastQuality == quality)
        {
            return;
        }
        else
        {
            QualitySettings.SetQualityLevel(quality, true);
        }
        
        // The custom index also runs through these checks. It matches none of them unless it
        // shares a preset's index, for example both 0 when names are missing. In that case the
        // preset's overrides replace the custom MSAA value. Simple sets 30 fps with no MSAA; Good,
        // Beautiful and Fantastic set 60 fps with 2x MSAA.
        if (quality == SimpleIndex)
        {
            print("set quality simple");
            Application.targetFrameRate = 30;
            QualitySettings.antiAliasing = 0;
        }
        else if (quality == GoodIndex)
        {
            print("set quality good");
            Application.targetFrameRate = 60;
            QualitySettings.antiAliasing = 2;
        }
        else if (quality == BeautifulIndex)
        {
            print("set quality beautiful");
            Application.targetFrameRate = 60;
            QualitySettings.antiAliasing = 2;
        }
        else if (quality == FantasticIndex)
        {
            print("set quality fantastic");
            Application.targetFrameRate = 60;
            QualitySettings.antiAliasing = 2;
        }
        else if (quality == UltimateIndex)
        {
            // Ultimate keeps the MSAA of its own quality level and whatever targetFrameRate was
            // set before.
            print("set quality ultimate");
        }
    }

    public void RefreshFullscreen()
    {
        StartCoroutine(SetFullscreen());
    }
    IEnumerator SetFullscreen()
    {
        // The saved flag is read when the coroutine starts, so it reflects the value at the time
        // RefreshFullscreen is called.
        bool fullscreen = GameManager.GetInstance().GetFullscreen();
        if (Screen.fullScreen == fullscreen)
        {
            yield break;
        }
        // The coroutine leaves fullscreen first and yields two frames, so that mode change takes
        // effect before the display's current resolution is read and SetResolution is applied.
        if (Screen.fullScreen == true)
        {
            Screen.fullScreen = false;
            yield return null;
            yield return null;
            Resolution res = Screen.currentResolution;
            Screen.SetResolution(res.width, res.height, fullscreen);
            yield return null;
        }
        else
        {
            // Going from windowed to fullscreen needs no wait, because SetResolution sets size and
            // mode together from the display's current resolution.
            Resolution res = Screen.currentResolution;
            Screen.SetResolution(res.width, res.height, fullscreen);
        }
    }

    /// <summary>
    /// Requires Camera.main to exist and carry a PostProcessingBehaviour. Outside the editor, the
    /// camera's own profile is edited directly. In the editor, the first call swaps in a clone, and
    /// later calls find pb.profile different from oriProfile and keep reusing that clone.
    /// </summary>
    private static PostProcessingProfile GetPostProcessingProfile()
    {
        PostProcessingBehaviour pb = Camera.main.GetComponent<PostProcessingBehaviour>();
        if (oriProfile == null)
        {
            oriProfile = pb.profile;
        }

        // HACK to allow multiple camera to render post processing effect in play mode:
        // make a new instance of the profile and assign to each role's camera
        if (Application.isEditor && pb.profile == oriProfile)
        {
            pb.profile = Instantiate(pb.profile);

            // Every MainCamera-tagged camera with the behaviour gets the same clone, so one setter
            // call changes all of them.
            GameObject[] gos = GameObject.FindGameObjectsWithTag("MainCamera");
            foreach (GameObject go in gos)
            {
                PostProcessingBehaviour pb2 = go.GetComponent<PostProcessingBehaviour>();
                if (pb2)
                {
                    pb2.profile = pb.profile;
                }
            }
        }
        return pb.profile;
    }
}
