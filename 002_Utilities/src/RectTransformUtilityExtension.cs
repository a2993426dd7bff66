/*
 * Maps between screen positions and the canvas's scaled coordinate space and returns points with a
 * top-left origin.
 */
using UnityEngine;

public class RectTransformUtilityExtension  {
	
	public static Vector2 WorldToRealScreenPoint(RectTransform canvasRectTransform, Vector2 canvasScale, Vector3 worldPoint)
    {                    
        // With no camera given, the offset from the canvas anchored position is scaled by
        // canvasScale and the y axis is flipped.
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(null, worldPoint);
        screenPoint = Vector2.Scale(screenPoint-canvasRectTransform.anchoredPosition, canvasScale);
        screenPoint += canvasRectTransform.anchoredPosition;
        
        screenPoint = new Vector2(screenPoint.x, Screen.height-screenPoint.y);

        return screenPoint; 
       
    }
	
	public static Vector2 MouseToRealMousePoint(RectTransform canvasRectTransform, Vector2 canvasScale, Vector3 mousePoint)
    {                    
        // Inverse mapping: flip y, divide by canvasScale (both components must be nonzero), then
        // flip back. With Screen.height 1000, a zero anchor and scale 2, mouse y 200 becomes 800,
        // then 400, then 600.
        Vector2 screenPoint = new Vector2(mousePoint.x, Screen.height - mousePoint.y);
        screenPoint = new Vector2((screenPoint - canvasRectTransform.anchoredPosition).x / canvasScale.x, (screenPoint - canvasRectTransform.anchoredPosition).y / canvasScale.y);        
        screenPoint += canvasRectTransform.anchoredPosition;
               
        screenPoint = new Vector2(screenPoint.x, Screen.height - screenPoint.y);
        return screenPoint;
    }
}
