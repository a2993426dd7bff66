/*
 * Holds menu references: text fields for a tool's name and description, a lock icon, tool prefabs
 * and listeners.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("SteamVR/SteamVRToolMenu")]
public class SteamVRToolMenu : MonoBehaviour
{
    public GameObject toolMenu;
    public Text toolName;
    public Text toolDesc;
    public GameObject lockIcon;
    public GameObject[] toolPrefabs;
    public GameObject[] listeners;
}
