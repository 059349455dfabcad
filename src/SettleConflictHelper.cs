/*
 * Shows one saved game's progress on text meshes. It sets the unlocked level, capped at the level
 * list's length, and the currency with group separators.
 */
using UnityEngine;

public class SettleConflictHelper : MonoBehaviour
{
    public tk2dTextMesh lastLevelUnlockedtk2d;
    public tk2dTextMesh threeBubblesSwitchQuantity;
    public tk2dTextMesh preciseAimQuantity;
    public tk2dTextMesh hammerQuantity;
    public tk2dTextMesh rainbowQuantity;
    public tk2dTextMesh bombQuantity;
    public tk2dTextMesh lightningQuantity;
    public tk2dTextMesh antidoteQuantity;
    public tk2dTextMesh currencyQuantity;

    public void SetValues(UserGameData userData)
    {
        // Capping keeps an oversized value in range: 120 unlocked with 100 levels shows 100.
        lastLevelUnlockedtk2d.text = Mathf.Min(userData.lastLevelUnlocked, LevelManager.instance.levelList.Count).ToString();
        currencyQuantity.text = userData.currency.ToString("N0");
    }
}
