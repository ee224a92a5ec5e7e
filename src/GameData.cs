/*
 * Holds the signed-in user's session: the auth token, a prebuilt Authorization header, guest and
 * email flags, avatar and user ids and the username, plus a config object and a price string kept
 * for other code. SetLoggedState fills these fields from a login response and writes them to
 * PlayerPrefs. IsUserPersisted reads them back on a later launch, and ResetPersistentUser deletes
 * the keys and clears the token. The six PlayerPrefs key names must stay identical across saving,
 * loading and deleting.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Api;
using poco;
using Proyecto26;
using UnityEngine;

public class GameData
{
    private string authToken;
    /// <summary>
    /// Holds a single "Bearer &lt;token&gt;" Authorization entry; it is rebuilt whenever a token is
    /// set and is null after a reset.
    /// </summary>
    private Dictionary<string, string> authTokenHeader;
    private bool isGuest;
    private bool isEmailConfirmed;
    private int avatarId;
    private int userId;
    private string username;
    private string changePAPrice;

    private ConfigBig.RootObject bigConfig;

    public bool IsGuestUser
    {
        get { return this.isGuest; }
    }

    public string AuthToken
    {
        get { return this.authToken; }
    }

    public int GetAvatarId()
    {
        return avatarId;
    }

    public int GetUserId()
    {
        return userId;
    }

    public string GetUserName()
    {
        return username;
    }

    public string UserName {
        get { return username; }
        set { username = value; }
    }

    public string ChangePAPrice {
        get { return changePAPrice; }
        set { changePAPrice = value; }
    }

    public void SetBigConfig(ConfigBig.RootObject config)
    {
        bigConfig = config;
    }

    public ConfigBig.RootObject GetBigConfig()
    {
        return bigConfig;
    }

    /// <summary>
    /// Returns the stored dictionary itself, which is null before login or after a reset.
    /// </summary>
    public Dictionary<string, string> buildAuthDict()
    {
        return authTokenHeader;
    }

    /// <summary>
    /// Rejects, in order, an expired session, a logout signal and any reported errors. Each shows a
    /// message and returns false without touching stored fields, so only an accepted response
    /// overwrites state and is saved.
    /// </summary>
    public bool SetLoggedState(LoginResponse.RootObject lr)
    {
        if (lr.session != null && lr.session.expired)
        {
            InfoPanel.instance.ShowErrorMessage("Session is expired!!!");
            return false;
        }

        if (lr.failback != null && lr.failback.logout)
        {
            InfoPanel.instance.ShowErrorMessage("Session is logged out!!!");
            return false;
        }

        if (lr.errors != null && lr.errors.Count > 0)
        {
            InfoPanel.instance.ShowErrorMessage("Error occured while authing!!!");
            return false;
        }

        this.authToken = lr.payload.token;
        // With no user object the id becomes 0 and the branch below sets non-guest, unconfirmed
        // and an empty name.
        this.userId = lr.payload.user != null ? lr.payload.user.id : 0;
        this.authTokenHeader = new Dictionary<string,string> {{"Authorization", "Bearer " + this.authToken}};

        if (lr.payload.user != null)
        {
            this.isGuest = lr.payload.user.guest;
            // Only state 1 counts as a confirmed email.
            this.isEmailConfirmed = lr.payload.user.state == 1;
            this.username = lr.payload.user.username;
        }
        else
        {
            this.isGuest = false;
            this.isEmailConfirmed = false;
            this.username = string.Empty;
        }

        // When the session carries no avatar, the previous avatarId is kept and saved again.
        if (lr.session != null && lr.session.avatar != null)
        {
            this.avatarId = lr.session.avatar.id;
        }

        this.SaveToPersistency();
        return true;
    }

    private void SaveToPersistency()
    {
        PlayerPrefs.SetString("_payload_auth_token", authToken);
        PlayerPrefs.SetInt("_payload_is_guest", isGuest ? 1 : 0);
        PlayerPrefs.SetInt("_payload_is_email_confirmed", isEmailConfirmed ? 1 : 0);
        PlayerPrefs.SetInt("_payload_avatarId", avatarId);
        PlayerPrefs.SetInt("_payload_getUserId", userId);
        PlayerPrefs.SetString("_payload_username", username);
    }

    public void LoadUserIfPersisted()
    {
        // Discards the result, so callers only get whatever fields were loaded.
        this.IsUserPersisted();
    }

    /// <summary>
    /// Reads the keys in order and returns false at the first one missing. Fields read before that
    /// point stay overwritten, while later fields and the header keep their previous values.
    /// </summary>
    public bool IsUserPersisted()
    {
        if (PlayerPrefs.HasKey("_payload_auth_token"))
        {
            this.authToken = PlayerPrefs.GetString("_payload_auth_token");
        }
        else
        {
            return false;
        }

        if (PlayerPrefs.HasKey("_payload_is_guest"))
        {
            this.isGuest = PlayerPrefs.GetInt("_payload_is_guest") == 1;
        }
        else
        {
            return false;
        }

        if (PlayerPrefs.HasKey("_payload_is_email_confirmed"))
        {
            this.isEmailConfirmed = PlayerPrefs.GetInt("_payload_is_email_confirmed") == 1;
        }
        else
        {
            return false;
        }

        if (PlayerPrefs.HasKey("_payload_avatarId"))
        {
            this.avatarId = PlayerPrefs.GetInt("_payload_avatarId");
        }
        else
        {
            return false;
        }

        if (PlayerPrefs.HasKey("_payload_getUserId"))
        {
            this.userId = PlayerPrefs.GetInt("_payload_getUserId");
        }
        else
        {
            return false;
        }

        if (PlayerPrefs.HasKey("_payload_username"))
        {
            this.username = PlayerPrefs.GetString("_payload_username");
        }
        else
        {
            return false;
        }

        // The header is rebuilt only after every key was found.
        this.authTokenHeader = new Dictionary<string,string> {{"Authorization", "Bearer " + this.authToken}};

        return true;
    }

    /// <summary>
    /// With notifyServer set, the logout request uses GameManager.instance's current header and
    /// runs asynchronously. The keys and token below are cleared right away, without waiting for
    /// the reply.
    /// </summary>
    public void ResetPersistentUser(bool notifyServer)
    {
        if (notifyServer)
        {
            RequestHelper requestOptionsLogout = new RequestHelper
            {
                Uri = RestApi.getAPI_deleteAuth_Logout(),
                Method = "DELETE",
                Headers = GameManager.instance.getGameData().buildAuthDict()
            };
            RestClient.Delete(requestOptionsLogout, (error, response) =>
            {
                // A non-200 error shows the server message if there is one. A 200 reply whose
                // status is not "success" shows its errors but stays on the current screen.
                if (error != null && error.StatusCode != 200L)
                {
                    if (!String.IsNullOrEmpty(error.ServerMessage))
                    {
                        InfoPanel.instance.ShowErrorMessage(error.ServerMessage);
                    }
                }
                else if (response != null && response.StatusCode == 200L)
                {
                    BaseRootObject baseResponse = JsonUtility.FromJson<BaseRootObject>(response.Text);
                    if (baseResponse.status != "success")
                    {
                        GameManager.instance.Response_ShowErrors("getAPI_deleteAuth_Logout", baseResponse, false);
                    }
                }


            });
        }

        PlayerPrefs.DeleteKey("_payload_auth_token");
        PlayerPrefs.DeleteKey("_payload_is_guest");
        PlayerPrefs.DeleteKey("_payload_is_email_confirmed");
        PlayerPrefs.DeleteKey("_payload_avatarId");
        PlayerPrefs.DeleteKey("_payload_getUserId");
        PlayerPrefs.DeleteKey("_payload_username");

        // Other fields such as userId and username keep their in-memory values.
        this.authToken = null;
        this.authTokenHeader = null;
    }


    public bool IsUserLoggedIn()
    {
        // A guest session with a non-empty token also counts as logged in.
        return (this.authToken != null && this.authToken.Length > 0);
    }
    
    
}
