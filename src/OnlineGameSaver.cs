using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Online game saver.
/// This is used to upload and download your save data and inbox messages from a DynamoDB server (really a php server).
/// Make sure the server address is correct and the username and password match the ones on the server.
/// You do not need to instantiate this class since the instance will initialize automatically
/// You can then use DownloadSavedGame, UploadCompleteSaveGame or DownloadInboxMessages,
/// which start their own coroutines to talk to the server.
/// </summary>
public class OnlineGameSaver : MonoBehaviour
{
    /// <summary>
    /// The instance of OnlineGameSaver
    /// </summary>
    public static OnlineGameSaver instance;

    /// <summary>
    /// Table Name in DynamoDB
    /// </summary>
    public static string saveGameTableName = "GameData";

    /// <summary>
    /// Table Name in DynamoDB for the inbox messages
    /// </summary>
    public static string inboxTableName = "UserMessages";

    /// <summary>
    /// Table Name in DynamoDB for the users PushRegistration IDs
    /// </summary>
    public static string pushNotificationTableName = "UserPushRegID";

    /// <summary>
    /// What platform (Android or iOS) the game is running on
    /// </summary>
    public static string platformString = "Webplayer";

    /// <summary>
    /// The web url to the database php server.
    /// </summary>
    public static string serverDatabaseUrl = "https://game.example/DynamoDB.php";

    /// <summary>
    /// The server used to send push notifications from our PC to users through their friend notified that they want to receive push notifications
    /// </summary>
    public static string pushNotificationPhpFolderUrl = "http://localhost/BN_push";

    /// <summary>
    /// The username of the account we are using to upload the data
    /// This should match the username in the php file
    /// </summary>
    public static string unityUsername = "YOUR_DATABASE_USERNAME";

    /// <summary>
    /// The password of the account we are using to upload the data
    /// This MUST match the password in the php file exactly
    /// </summary>
    public static string phpPassword = "YOUR_DATABASE_PASSWORD";

    /// <summary>
    /// This is called when this object become active and will initialize the singleton
    /// </summary>	
    void Awake()
    {
        platformString = "Android";
        if (instance == null)
        {
            instance = this;

            unityUsername = CalculateMD5Hash(unityUsername).ToLower();
            phpPassword = CalculateMD5Hash(phpPassword).ToLower();
        }
        else
        {
            Destroy(gameObject);
        }

        //if our gameObject doesn't get destroyed, make sure we don't get destroyed when loading new levels				
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        GooglePlayUtils.ActionAdvertisingIdLoaded += ActionAdvertisingIdLoaded;
        GooglePlayUtils.instance.GetAdvertisingId();
        SA_Singleton<UM_NotificationController>.instance.OnPushIdLoadResult += OnPushIdLoaded;
        SA_Singleton<UM_NotificationController>.instance.RetrieveDevicePushId();
    }

    /// <summary>
    /// Returns true if there is an internet connection.
    /// </summary>
    /// <returns></returns>
    public static bool IsInternetConnected()
    {
        try
        {
            System.Net.Dns.GetHostEntry("www.google.com");
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    #region ADVERTISING ID

    /// <summary>
    /// Called on Advertising ID result
    /// </summary>
    /// <param name="res">If result succeded: returns Advertising ID</param>
    private void ActionAdvertisingIdLoaded(GP_AdvertisingIdLoadResult res)
    {
        GooglePlayUtils.ActionAdvertisingIdLoaded -= ActionAdvertisingIdLoaded;

        if (res.IsSucceeded)
        {
            GA.SettingsGA.SetCustomUserID(res.id);
        }
    }

    #endregion

    #region DOWNLOAD & UPLOAD SAVED GAME

    private void OnPushIdLoaded(UM_PushRegistrationResult res)
    {
        if (res.IsSucceeded)
        {
            StartCoroutine(StoreDeviceID(res.deviceId));
        }
    }

    private IEnumerator StoreDeviceID(string rID)
    {
        //setup the data we will be sending
        WWWForm form = new WWWForm();
        form.AddField("username", unityUsername);
        form.AddField("password", phpPassword);
        form.AddField("tableName", pushNotificationTableName);

        form.AddField("DeviceId", SystemInfo.deviceUniqueIdentifier);
        form.AddField("OS", platformString);
        form.AddField("pushDeviceId", rID);

        if (FB.IsLoggedIn)
            form.AddField("FacebookId", FB.UserId);

        WWW w = new WWW(pushNotificationPhpFolderUrl + "/RegisterDeviceIDtoDB.php", form);
        yield return w;
        if (w != null && w.text != null)
        {
            Debug.Log(w.text);
        }
    }

    public void NotifyFriendOfMessage(string friendId, string message)
    {
        if (FB.IsLoggedIn)
            StartCoroutine(SendFriendNotifcationToServer(friendId, message));
    }

    private IEnumerator SendFriendNotifcationToServer(string friendFacebookId, string message)
    {
        //setup the data we will be sending
        WWWForm form = new WWWForm();
        form.AddField("username", unityUsername);
        form.AddField("password", phpPassword);
        form.AddField("tableName", pushNotificationTableName);
        form.AddField("userSendingMsgFBId", FB.UserId);
        form.AddField("userSendingMsgName", PlayerStatsManager.instance.userGameData.userName);
        form.AddField("userReceivingMsgFBId", friendFacebookId);

        WWW w = new WWW(pushNotificationPhpFolderUrl + "/SendPushNotifToFriend.php", form);
        yield return w;
        if (w != null && w.text != null)
        {
            Debug.Log(w.text);
        }
    }

    /// <summary>
    /// Used to download the specified player's GameData from OUR AWS Servers
    /// </summary>
    /// <param name="onlineSavedData">The game data to fill in; its facebookID selects the player.</param>
    public void DownloadSavedGame(UserGameData onlineSavedData)
    {
        WWWForm data = new WWWForm();

        data.AddField("mode", "download");
        data.AddField("UserId", onlineSavedData.facebookID);
        data.AddField("username", unityUsername);
        data.AddField("password", phpPassword);
        data.AddField("tableName", saveGameTableName);

        StartCoroutine(UploadInformationToServer(data, "download", onlineSavedData));
    }

    /// <summary>
    /// Uploads the game save to our AWS database.
    /// </summary>
    public void UploadCompleteSaveGame()
    {
        if (IsInternetConnected() && FB.IsLoggedIn)
        {
            //setup the data we will be sending
            WWWForm form = new WWWForm();
            form.AddField("mode", "upload");
            form.AddField("username", unityUsername);
            form.AddField("password", phpPassword);
            form.AddField("tableName", saveGameTableName);

            form.AddField("UserId", FB.UserId);

            if (FB.IsLoggedIn)
            {
                form.AddField("FBUserName", PlayerStatsManager.instance.userGameData.userName);
            }

            form.AddField("SaveGameVersion", 1);

            form.AddField("currency" + platformString, PlayerStatsManager.instance.userGameData.currency);
            form.AddField("lastLevelUnlocked", PlayerStatsManager.instance.userGameData.lastLevelUnlocked);
            form.AddField("howManyTimesFailedLastLevel", PlayerStatsManager.instance.userGameData.howManyTimesFailedLastLevel);

            form.AddField("isAmbassador", PlayerStatsManager.instance.userGameData.isAmbassador.ToString());

            //go through all the high scores and add them to the form. This is done so as to not waste server space for levels that are not defined in the LevelManager.
            //Also, when the save game version number changes and more levels are added, this makes sure unused level data is not uploaded
            for (int i = 0; i < LevelManager.instance.levelList.Count; i++)
            {
                if (PlayerStatsManager.instance.userGameData.highScores[i] == 0)
                    continue;

                LevelClass data = LevelManager.instance.levelList[i];
                string sceneName = data.sceneName;

                form.AddField("Level:" + sceneName + "Score", PlayerStatsManager.instance.userGameData.highScores[i]);
            }

            if (LevelManager.instance != null)
            {
                if (!LevelManager.instance.GetLevelClass(PlayerStatsManager.instance.userGameData.lastLevelUnlocked).needToUnlock)
                    SendInboxDatabaseStringSet(PlayerStatsManager.instance.userGameData.facebookID, "unlockChapterPass", "null", "PUT");
            }

            //preform the upload to DynamoDB
            StartCoroutine(UploadInformationToServer(form, "upload"));
        }
    }

    /// <summary>
    /// Uploads the save game single variable to the AWS database.
    /// </summary>
    /// <param name="varName">Variable name to get over-written in the databases</param>
    public void UploadSaveGameSingleVariable(string varName)
    {
        if (IsInternetConnected() && FB.IsLoggedIn)
        {
            //setup the data we will be sending
            WWWForm form = new WWWForm();
            form.AddField("mode", "update");
            form.AddField("username", unityUsername);
            form.AddField("password", phpPassword);
            form.AddField("tableName", saveGameTableName);

            form.AddField("UserId", FB.UserId);

            if (FB.IsLoggedIn)
            {
                form.AddField("FBUserName", PlayerStatsManager.instance.userGameData.userName);
            }

            form.AddField("SaveGameVersion", 1);

            if (varName == "currency")
                form.AddField("currency" + platformString, PlayerStatsManager.instance.userGameData.currency);
            if (varName == "lastLevelUnlocked")
                form.AddField("lastLevelUnlocked", PlayerStatsManager.instance.userGameData.lastLevelUnlocked);
            if (varName == "howManyTimesFailedLastLevel")
                form.AddField("howManyTimesFailedLastLevel", PlayerStatsManager.instance.userGameData.howManyTimesFailedLastLevel);

            //go through all the high scores and add them to the form. This is done so as to not waste server space for levels that are not defined in the LevelManager.
            //Also, when the save game version number changes and more levels are added, this makes sure unused level data is not uploaded
            for (int i = 0; i < LevelManager.instance.levelList.Count; i++)
            {
                if (PlayerStatsManager.instance.userGameData.highScores[i] == 0)
                    continue;

                LevelClass data = LevelManager.instance.levelList[i];
                string sceneName = data.sceneName;

                if (sceneName == varName)
                    form.AddField("Level:" + sceneName + "Score", PlayerStatsManager.instance.userGameData.highScores[i]);
            }

            //preform the upload to DynamoDB
            StartCoroutine(UploadInformationToServer(form, "update"));
        }
    }

    #endregion

    #region Inbox Messages

    /// <summary>
    /// Retrieves the players Inbox messages from the AWS server and then processes them into whole message structures.
    /// <param name="facebookId">Facebook id.</param>
    /// </summary>
    public void DownloadInboxMessages(string facebookId)
    {
        if (IsInternetConnected() && FB.IsLoggedIn)
        {
            //setup the data we will be sending
            WWWForm data = new WWWForm();

            data.AddField("mode", "download");
            data.AddField("UserId", facebookId);
            data.AddField("username", unityUsername);
            data.AddField("password", phpPassword);
            data.AddField("tableName", inboxTableName);

            StartCoroutine(UploadInformationToServer(data, "inboxDownload"));
        }
    }

    /// <summary>
    /// Replaces a stringSet attribute in AWS.
    /// A stringSet is a list of unique strings. Used with the Inbox Message variables in AWS DynamoDB 
    /// For example: "DeleteMessageStringSet" is a list of the message ids that a player wants to have deleted.
    /// </summary>
    /// <param name="facebookId">Facebook id.</param>
    /// <param name="attributeName">Attribute name.</param>
    /// <param name="stringSet">String set.</param>
    public void SendInboxDatabaseStringSet(string facebookId, string attributeName, List<string> stringSet, string updateMode)
    {
        if (IsInternetConnected() && FB.IsLoggedIn)
        {
            //setup the data we will be sending
            WWWForm form = new WWWForm();
            form.AddField("mode", "updateStringSet");
            form.AddField("updateMode", updateMode);
            form.AddField("UserId", facebookId);
            form.AddField("username", unityUsername);
            form.AddField("password", phpPassword);
            form.AddField("tableName", inboxTableName);

            for (int i = 0; i < stringSet.Count; i++)
            {
                form.AddField(attributeName + "StringSet" + i, stringSet[i]);
            }

            if (stringSet.Count == 0)
                form.AddField(attributeName + "StringSet", "null");

            StartCoroutine(UploadInformationToServer(form, "updateStringSet"));
        }
    }

    public void SendInboxDatabaseStringSet(string facebookId, string attributeName, string stringSet, string updateMode)
    {
        if (IsInternetConnected() && FB.IsLoggedIn)
        {
            //setup the data we will be sending
            WWWForm form = new WWWForm();
            form.AddField("mode", "updateStringSet");
            form.AddField("updateMode", updateMode);
            form.AddField("UserId", facebookId);
            form.AddField("username", unityUsername);
            form.AddField("password", phpPassword);
            form.AddField("tableName", inboxTableName);

            form.AddField(attributeName + "StringSet", stringSet);

            StartCoroutine(UploadInformationToServer(form, "updateStringSet"));
        }
    }

    /// <summary>
    /// Deletes the bypass message when we receive it, and we have already added it to our game save.
    /// </summary>
    /// <param name="attributeName">Attribute name.</param>
    public void DeleteBypassAddCurrency(string attributeName)
    {
        if (IsInternetConnected() && FB.IsLoggedIn)
        {
            //setup the data we will be sending
            WWWForm form = new WWWForm();
            form.AddField("mode", "update");
            form.AddField("username", unityUsername);
            form.AddField("password", phpPassword);
            form.AddField("tableName", saveGameTableName);

            form.AddField("UserId", PlayerStatsManager.instance.userGameData.facebookID);

            form.AddField(attributeName, 0);

            //preform the upload to DynamoDB
            StartCoroutine(UploadInformationToServer(form, "update"));
        }
    }

    #endregion

    #region UPLOAD TO SERVER

    /// <summary>
    /// Used to upload/download information to/from our AWS server
    /// </summary>
    private IEnumerator UploadInformationToServer(WWWForm gameData, string mode, UserGameData onlineSavedData = null)
    {
        //create our web player
        WWW w = new WWW(serverDatabaseUrl, gameData);
        yield return w;
        //check if we are downloading and we have no errors
        if (mode == "download" && w.error == null)
            //check if we actually have data
            if (w.text.Length != 0 && onlineSavedData != null)
                ParseXMLToLoadSavedGameFile(onlineSavedData, w.text);

        if (mode == "inboxDownload" && w.error == null)
        {
            //check if we actually have data
            if (w.text.Length != 0)
                InboxMessagesController.instance.ParseMessagesXML(w.text);
        }

        if (mode == "update")
        {
            Debug.Log("------------------------------------");
            Debug.Log(w.error);
            Debug.Log(w.text);
        }
    }

    #endregion

    #region MD5

    /// <summary>
    /// Calculates the MD5 hash.
    /// </summary>
    public string CalculateMD5Hash(string input)
    {
        MD5 md5 = MD5.Create();
        byte[] inputBytes = Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    #endregion

    /// <summary>
    /// Parses the XML to load saved game file.
    /// </summary>
    /// <param name="onlineSavedData">The game data to fill in.</param>
    /// <param name="text">The xml returned by the server.</param>
    public static void ParseXMLToLoadSavedGameFile(UserGameData onlineSavedData, string text)
    {
        XmlDocument doc = new XmlDocument();
        try
        {
            doc.LoadXml(text);
        }
        catch
        {
            FbDebug.Warn(" Error loading save file, parsing xml: " + text);
            return;
        }


        XmlNodeList list = doc.GetElementsByTagName("SaveGameData");

        onlineSavedData.currency = 0;

        bool isPlatformCurrencyDetected = false;

        foreach (XmlNode item in list)
        {
            XmlNodeList itemList = item.ChildNodes;

            foreach (XmlNode itemInfo in itemList)
            {
                if (itemInfo.Name == "SaveDate")
                {
                    onlineSavedData.gameSaveDate = XmlConvert.ToDateTime(itemInfo.InnerText, System.Xml.XmlDateTimeSerializationMode.Utc);
                }

                if (itemInfo.Name == "currency" + platformString)
                {
                    isPlatformCurrencyDetected = true;

                    onlineSavedData.currency = onlineSavedData.currency + XmlConvert.ToInt32(itemInfo.InnerText);
                }

                if (itemInfo.Name == "lastLevelUnlocked")
                {
                    onlineSavedData.lastLevelUnlocked = Mathf.Max( XmlConvert.ToInt32(itemInfo.InnerText), 1);
                }

                if (itemInfo.Name == "isAmbassador")
                {
                    // Uploaded as the bool's text ("True"/"False"); a 0 is false too.
                    if (itemInfo.InnerText == "0" || itemInfo.InnerText == false.ToString())
                        onlineSavedData.isAmbassador = false;
                    else
                        onlineSavedData.isAmbassador = true;
                }

                if (itemInfo.Name == "howManyTimesFailedLastLevel")
                {
                    onlineSavedData.howManyTimesFailedLastLevel = XmlConvert.ToInt32(itemInfo.InnerText);
                }

                //load the high scores from the mySql array in the form of Level:"LevelName"Score
                //How many scores are loaded is dependent on how many are currently defined in the level manager
                for (int i = 0; i < LevelManager.instance.levelList.Count; i++)
                {
                    LevelClass data = LevelManager.instance.levelList[i];
                    string sceneName = data.sceneName;

                    if (itemInfo.Name == sceneName + "Score")
                    {
                        onlineSavedData.highScores[i] = XmlConvert.ToInt32(itemInfo.InnerText);
                    }
                }

                //check if we have a bypass system message to add currency
                if (onlineSavedData.facebookID == PlayerStatsManager.instance.userGameData.facebookID && itemInfo.Name == "bypassSystemAndAddCurrencyAmount" + platformString)
                {
                    int bypassCurrencyAmount = Convert.ToInt32(itemInfo.InnerText);
                    if (bypassCurrencyAmount > 0)
                    {
                        PlayerStatsManager.instance.userGameData.currency += bypassCurrencyAmount;

                        //increment the online save's currency as well
                        onlineSavedData.currency += bypassCurrencyAmount;

                        //save our game on FixedUpdate
                        GameManager.instance.RunFunctionOnFixedUpdate(SaveGameManager.instance.SaveGameEC2Local);

                        //delete this Inbox message so we don't accidentally get the gold multiple times
                        instance.DeleteBypassAddCurrency("bypassSystemAndAddCurrencyAmount" + platformString);

                        //reload our string
                        if (CurrencyHUD.instance != null)
                        {
                            CurrencyHUD.instance.ReloadString();
                        }
                    }
                }
            }
        }

        //if the platform currency wasn't detected in the network saved data file, just set the currency to the exists one because that will be the local file.
        if (!isPlatformCurrencyDetected)
            onlineSavedData.currency = PlayerStatsManager.instance.userGameData.currency;


        onlineSavedData.CalculateNumberOfStars();


        //if this is the save game file for the current player, check if the data on the server has high levels or higher quest numbers then the locally loaded data.
        if (onlineSavedData.facebookID == PlayerStatsManager.instance.userGameData.facebookID && onlineSavedData.lastLevelUnlocked >= PlayerStatsManager.instance.userGameData.lastLevelUnlocked)
        {
            SaveGameManager.instance.SettleConflictsOnGameSave(onlineSavedData, true);
        }

        //to show friends positions on different levels
        if (onlineSavedData.facebookID != PlayerStatsManager.instance.userGameData.facebookID && UsersOnMapManager.instance != null)
        {
            onlineSavedData.isOnlineDataLoaded = true;
            UsersOnMapManager.instance.ReceivedFriendGameData(onlineSavedData);
        }

    }
}
