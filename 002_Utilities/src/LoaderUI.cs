/*
 * On Android, blocks the title screen until the downloader reports the expansion data files.
 * Gaining focus initialises the downloader and resolves the expansion and main paths; a missing
 * main file starts a fetch, and CheckOBB is then polled every second. Update shows a status
 * message each frame until both paths are known, then LoadMainTitle activates the title and music
 * and destroys this loader. In the editor, focus loads the title directly.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/LoaderUI")]
public class LoaderUI : BaseUI
{
    private string mainOBBPath;
    private string expOBBPath;

    public GameObject musicPlayer;
    private GameObject statusText;
    
    void OnApplicationFocus(bool f)
    {
        if (f)
        {
            if (!UnityEngine.Application.isEditor)
            {
                GooglePlayDownloader.Init(ProductId.INITPARAMS[0]);
                expOBBPath = GooglePlayDownloader.GetExpansionFilePath();
                if (!System.String.IsNullOrEmpty(expOBBPath))
                {
                    mainOBBPath = GooglePlayDownloader.GetMainOBBPath(expOBBPath);
                }
                if (System.String.IsNullOrEmpty(mainOBBPath))
                {
                    print("Fetching OBB");
                    GooglePlayDownloader.FetchOBB();
                    // Cancelling first keeps repeated focus events from stacking several polling
                    // loops.
                    this.CancelInvoke();
                    this.InvokeRepeating("CheckOBB", 1, 1);
                }
            }
            else
            {
                LoadMainTitle();
            }
        }
    }

    void Start()
    {
        // The first Text found among the children is the status line.
        statusText = GetComponentInChildren<Text>().gameObject;
    }

    /// <summary>
    /// Stops polling once the main path resolves; Update then sees both paths and loads the title.
    /// </summary>
    public void CheckOBB()
    {
        if (!System.String.IsNullOrEmpty(expOBBPath))
        {
            mainOBBPath = GooglePlayDownloader.GetMainOBBPath(expOBBPath);
            if (!System.String.IsNullOrEmpty(mainOBBPath))
            {
                print("OBB downloaded");
                this.CancelInvoke();
            }
        }
    }

    private void LoadMainTitle()
    {
        if(titleScreen)
        {
            titleScreen.SetActive(true);         
        }
        musicPlayer.SetActive(true);
        this.CancelInvoke();
        Destroy(this.gameObject);
    }

    protected void Update()
    {
        if(titleScreen && titleScreen.activeSelf)
        {
            return;
        }
        string message = string.Empty;
        if (string.IsNullOrEmpty(expOBBPath))
        {
            message = "Error: External storage not available!";
        }
        else if (string.IsNullOrEmpty(mainOBBPath))
        {
            message = "Downloading data files, please wait...";
        }
        if (!string.IsNullOrEmpty(message))
        {
            statusText.GetComponent<Text>().text = message;
        }
        else
        {
            print("OBB available, starting main title");
            LoadMainTitle();
        }
    }
}
