/*
 * Only declares inspector settings: a folder name, frame rate and screenshot scale.
 */
using System;
using UnityEngine;


public class ScreenShotMovie : MonoBehaviour {

    

    public String folder = "ScreenshotFolder";
    public Int32 frameRate = 25;
    public Int32 screenShotScale = 2;
    private String realFolder = String.Empty;
  
}
