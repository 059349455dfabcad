/*
 * Shows the current player data beside an online save so one can be chosen. SetMenu must run
 * first, since it stores the online data that the overwrite step hands to the save manager.
 * Closing logs out of Facebook instead.
 */
using UnityEngine;

public class SettleConflictMenu : MonoBehaviour
{
    public SettleConflictHelper nowHelper;
    public SettleConflictHelper afterHelper;

    private UserGameData onlineSavedGame;


    public void SetMenu(UserGameData databaseData)
    {
        onlineSavedGame = databaseData;
        nowHelper.SetValues(PlayerStatsManager.instance.userGameData);
        afterHelper.SetValues(onlineSavedGame);
    }

    private void OverwriteCurrentDataFromOnlineData()
    {
        SaveGameManager.instance.SettleConflictsOnGameSave(onlineSavedGame);
        GUIManager.instance.CloseActiveMenu();
    }

    private void CloseMenu()
    {
        FacebookManager.instance.LogOut(null);
        GUIManager.instance.CloseActiveMenu();
    }
}
