/*
 * Holds the inset values that WeaponUI adds to the button bar's landscape position and width.
 */
using UnityEngine;

[AddComponentMenu("UI/iPhoneXInset")]
public class iPhoneXInset : MonoBehaviour {
    
        public Vector2 inset = new Vector2(25, 25);
        public Vector2 sizeDelta = new Vector2(50, 50);
}
