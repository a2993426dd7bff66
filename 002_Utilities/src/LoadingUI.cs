using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/LoadingUI")]
public class LoadingUI : BaseUI
{
    public Image progressBar;
    public bool useOwnProgress;
    public float progress;

    public void SetLoadingLevel(string levelName)
    {
        loadingLevel = levelName;
    }

    public void SetProgress(float progress)
    {
        this.progress = progress;
    }
	// Use this for initialization

    void Start()
    {
	    LoadLevel();
    }

	// Update is called once per frame
	void Update () 
    {
        // loadProgress is set only once BaseUI's coroutine has started the load, at the end of a frame.
        if(progressBar && (useOwnProgress || loadProgress != null))
        {
            // Scene loading reports at most 0.9 until activation, so scaling by 0.9 keeps the bar
            // short of full.
            progressBar.fillAmount = useOwnProgress ? progress : (0.9f * loadProgress.progress);
        }
	}
}
