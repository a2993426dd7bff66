using UnityEngine;

/// <summary>
/// The item pack screen. Its mainMenu is the screen it belongs to; ToolMenuUI points it at the
/// level's LevelUI.
/// </summary>
[AddComponentMenu("UI/ItemPackUI")]
public class ItemPackUI : BaseUI {
}
