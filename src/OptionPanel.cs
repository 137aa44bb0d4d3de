/*
 * Drives the options panel. On each enable it shows the social login state and the sound toggle.
 * The buttons change sound and language through TableManager or start a Game Center sign-in.
 * During the sign-in a loading box stays on screen until authentication fails or the follow-up
 * server call returns through GaemCenter, which then triggers a new login.
 */
using UnityEngine;

public class OptionPanel : MonoBehaviour
{
    public UILabel UserIDText;
    public UISprite SoundOn;
    public UISprite SoundOff;
    public GameObject GameCenterBtn;
    public GameObject GoogleBtn;

    /// <summary>
    /// Created by GaemCenterBtn and destroyed on a failed sign-in or in GaemCenter.
    /// </summary>
    GameObject LoadingBox;

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // When signed in, the localized ID text shows and both login buttons are hidden. When not
        // signed in, only the Google button is shown; the Game Center button is hidden in both
        // cases.
        if (UnityEngine.Social.localUser.authenticated == true)
        {
            UserIDText.text = string.Format(Localization.Get("39"), UnityEngine.Social.localUser.id);
            GameCenterBtn.SetActive(false);
            GoogleBtn.SetActive(false);
        }
        else
        {
            GameCenterBtn.SetActive(false);
            GoogleBtn.SetActive(true);
            UserIDText.text = string.Empty;
        }

        SetSoundBtn();
    }

    /// <summary>
    /// Exactly one of the two sprites is enabled, matching the static TableManager.IsSound.
    /// </summary>
    void SetSoundBtn()
    {
        if (TableManager.IsSound == true)
        {
            SoundOn.enabled = true;
            SoundOff.enabled = false;
        }
        else
        {
            SoundOn.enabled = false;
            SoundOff.enabled = true;
        }
    }

    public void SetSoundOn()
    {
        // Setting a state that is already on returns early, so the sprites are not touched.
        if (TableManager.IsSound == true)
            return;

        TableManager.IsSound = true;
        SetSoundBtn();
    }

    public void SetSoundOff()
    {
        if (TableManager.IsSound == false)
            return;

        TableManager.IsSound = false;
        SetSoundBtn();
    }

    public void JapanBtn()
    {
        Singleton<TableManager>.Instance.SetLanguage("Japan");
    }

    public void EnglishBtn()
    {
        Singleton<TableManager>.Instance.SetLanguage("English");
    }

    public void KoreaBtn()
    {
        Singleton<TableManager>.Instance.SetLanguage("Korea");
    }

    public void TraditionalBtn()
    {
        Singleton<TableManager>.Instance.SetLanguage("Traditional");
    }

    public void SimplifiedBtn()
    {
        Singleton<TableManager>.Instance.SetLanguage("Simplified");
    }


    public void GaemCenterBtn()
    {
        // The loading box is parented to the main camera before authentication starts.
        LoadingBox = NGUITools.AddChild(Camera.main.gameObject, Resources.Load("Prefab/LoadingBox") as GameObject);
        GameCenterLogin();
    }

    void GameCenterLogin()
    {
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                // On success the login type 1 is stored in PlayerPrefs and IsLogin is cleared
                // before the account change is sent, with GaemCenter as its callback.
                PlayerPrefs.SetInt("LoginType", 1);
                Singleton<TableManager>.Instance.IsLogin = false;
                Singleton<SendPacket>.Instance.ChangeGameCenter(UnityEngine.Social.localUser.id, GaemCenter);
            }
            else
            {
                Destroy(LoadingBox);
                LoadingBox = null;
            }
        });
    }

    public void GaemCenter(object data)
    {
        // Runs when ChangeGameCenter reports back: removes the loading box, then logs in again.
        Destroy(LoadingBox);
        LoadingBox = null;
        Singleton<TableManager>.Instance.ReLogin();
    }
}
