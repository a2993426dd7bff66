/*
 * Keeps background music matching GameManager's sound setting and survives scene loads.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class MusicPlayer : MonoBehaviour {
    AudioSource audioSrc;
    bool  canOn=true;

    // Use this for initialization
    protected void Start () {
   
   
		audioSrc=GetComponent<AudioSource>();

        RefreshState();
        

        // Passing the component keeps its whole GameObject alive across scene loads.
        DontDestroyOnLoad (this);
 }
 
    public void RefreshState()
    { 
        canOn= GameManager.GetInstance().GetSoundOn();
       // Play or pause is called only on a mismatch, and Pause keeps the position, so turning
       // sound back on resumes the track.
       if (audioSrc.isPlaying!=canOn)
        {

            if (canOn)
             Play(); else Pause();
        }
    }
    
 public void Play()
 {
        if (!canOn)
        {
            return;
        }
        if (!audioSrc.isPlaying)
  audioSrc.Play ();
  }
  
 public void Pause()
 {
        if (audioSrc.isPlaying)
        audioSrc.Pause ();
  }
}
