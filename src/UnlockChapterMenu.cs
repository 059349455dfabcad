/*
 * Runs the menu for unlocking a new chapter, either by purchase or by friends answering a request.
 * SetMenu picks the buttons and text from how many IDs sit under "unlockChapterPass" in the
 * player's inbox, and three or more count as unlocked. When any IDs exist, it starts
 * KeepTryingToPutFriends. That coroutine calls OnEnable to put up to three of those friends into
 * the left, middle and right slots, and each filled slot then polls for its friend's photo.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnlockChapterMenu : MonoBehaviour 
{
    /// <summary>
    /// Set by the first instance to wake, and the login callback for asking friends goes through
    /// it.
    /// </summary>
    public static UnlockChapterMenu instance;
    public tk2dTextMesh topSentenceString;
    public tk2dTextMesh buyButtonText;

    public GameObject Leftsprite;
    public tk2dTextMesh leftName;
    public tk2dTextMesh middleName;
    public tk2dTextMesh rightName;
    public GameObject Middlesprite;
    public GameObject Rightsprite;

    public GameObject askFriendsButton;
    public GameObject buyChapterButton;
    public GameObject connectToFacebookButton;
    public GameObject doneButton;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            // All three slots start with the lock placeholder and no name until friends fill them.
            Leftsprite.renderer.material.mainTexture = GameManager.instance.lockMissingPictureTexture;
            Rightsprite.renderer.material.mainTexture = GameManager.instance.lockMissingPictureTexture;
            Middlesprite.renderer.material.mainTexture = GameManager.instance.lockMissingPictureTexture;

            leftName.text = string.Empty;
            middleName.text =string.Empty;
            rightName.text = string.Empty;
        }
    }

    void OnEnable()
    {
        // Counts filled slots rather than IDs, because an ID missing from friendsIndex uses no
        // slot. IDs a, b, c with only b and c known fill left and middle. Slots left without a
        // friend keep what they showed before.
        int i = 0; 
        foreach (string fbID in PlayerStatsManager.instance.inboxMessages["unlockChapterPass"])
        {
            if (PlayerStatsManager.instance.friendsIndex.ContainsKey(fbID))
            {
                int indexFriendInFriendsArray = PlayerStatsManager.instance.friendsIndex[fbID];
                if (i == 0)
                {
                    leftName.text = PlayerStatsManager.instance.friends[indexFriendInFriendsArray].userName;
                    // The generic missing picture stays until the photo coroutine finds the
                    // friend's texture.
                    Leftsprite.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
                    StartCoroutine(KeepTryingToChangePhoto(Leftsprite, PlayerStatsManager.instance.friends[indexFriendInFriendsArray]));
                }
                else if (i == 1)
                {
                    middleName.text = PlayerStatsManager.instance.friends[indexFriendInFriendsArray].userName;
                    Middlesprite.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
                    StartCoroutine(KeepTryingToChangePhoto(Middlesprite, PlayerStatsManager.instance.friends[indexFriendInFriendsArray]));
                }
                else if (i == 2)
                {
                    rightName.text = PlayerStatsManager.instance.friends[indexFriendInFriendsArray].userName;
                    Rightsprite.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
                    StartCoroutine(KeepTryingToChangePhoto(Rightsprite, PlayerStatsManager.instance.friends[indexFriendInFriendsArray]));
                }
                // From the fourth known friend on, i still rises but no slot is written.
                i++;
            }
        }
    }

    public void OpenAskForFriendsMenu()
    {
        if (FB.IsLoggedIn)
        {
            // Asking is only offered below three passes, the count at which SetMenu treats the
            // chapter as unlocked.
            if (PlayerStatsManager.instance.inboxMessages["unlockChapterPass"].Count < 3)
            {
                GUIManager.instance.ShowInviteFriendsMenu(InviteFriendsMenu.InviteFriendsMenuType.AskToUnlockChapter);
            }
        }
        else
        {
            // SetMenu is passed as the callback so the buttons can be rebuilt after login.
            FacebookManager.instance.LogIn(instance.SetMenu, true);
        }
    }

    public void buyChapterMenu()
    {
        InAppPurchase.instance.BuyNewChapter();
    }
  
    private void CloseMenu()
    {
        GUIManager.instance.CloseActiveMenu();
    }

    public void ShowOnScreen()
    {
        SetMenu();
    }

    public void SetMenu()
    {
        // Cancels friend filling and photo polling from an earlier showing, even when the menu is
        // inactive.
        StopAllCoroutines();
        
        // Unity cannot start coroutines on an inactive object, so the menu is only set while
        // shown.
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (PlayerStatsManager.instance.inboxMessages["unlockChapterPass"].Count > 0)
        {
            StartCoroutine(KeepTryingToPutFriends(1f));
        }


		// With three or more passes only the done button is shown, and fireworks play on each
		// call.
		if (PlayerStatsManager.instance.inboxMessages["unlockChapterPass"].Count > 2)
        {
            topSentenceString.text = "New Levels Unlocked!";
            buyChapterButton.SetActive(false);
            buyButtonText.text = "ok";
            askFriendsButton.SetActive(false);
            connectToFacebookButton.SetActive(false);
            doneButton.SetActive(true);
            GameManager.instance.InstantiateFirworks();

		}
		else
        {
            doneButton.SetActive(false);
            buyChapterButton.SetActive(true);
			topSentenceString.text = "Unlock new levels and a story.";
            // The buy label shows the price stored under "newChapter".
            buyButtonText.text = InAppPurchase.itemPrices["newChapter"].ToString();
            if (FB.IsLoggedIn)
            {
                connectToFacebookButton.SetActive(false);
                askFriendsButton.SetActive(true);
            }
            else
            {
                connectToFacebookButton.SetActive(true);
                askFriendsButton.SetActive(false);
            }
		}
    }

    System.Collections.IEnumerator KeepTryingToPutFriends(float delay)
    {
        // The slots are filled once after a short wait, then again after the friends list has
        // arrived, because names the index does not hold yet are skipped. The first fill's photo
        // retries are stopped first, so none writes to a slot that now holds another friend.
        yield return new WaitForSeconds (0.3f);
        OnEnable();
        while(!PlayerStatsManager.instance.hasReceivedFriendsList)
        {
            yield return new WaitForSeconds(delay);
        }
        StopAllCoroutines();
        OnEnable();
    }

    System.Collections.IEnumerator KeepTryingToChangePhoto(GameObject sprite, UserGameData friend)
    {        
        // Polls once a second by starting a fresh copy of itself until the texture is set.
        // StopAllCoroutines or disabling the object ends the chain.
        if(friend.userTexture != null)
        {
            sprite.renderer.material.mainTexture = friend.userTexture;
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
            StartCoroutine (KeepTryingToChangePhoto(sprite, friend));
        }
    }
}
