/*
 * Runs startup: Play Games is activated as the social platform, the game connects and requests
 * system info, and the reply starts ads and, after a two-second logo, applies the saved language
 * or asks for one. Login then follows the saved LoginType automatically or waits on the login
 * panel, and isLogin stops a second login from starting while one is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class LoginManager : MonoBehaviour
{
    public UIPanel LogoPanel;
    public GameObject LoginBtn;
	public GameObject GoogleLoginBtn;
	public GameObject GameCenterLoginBtn;
	public GameObject LanguagePanel;
	public GameObject LoginPanel;
	public GameObject TouchText;

	bool isLogin;

	void Awake()
	{
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
														.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();
	}
    
    void Start()
    {
        GetSeverIp();
    }

	public void GetSeverIp()
	{
		StartCoroutine(SeverIp());
	}

	/// <summary>
	/// A failed Connect shows a box whose button quits the app; otherwise the coroutine polls each
	/// frame until connected before asking for system info.
	/// </summary>
	IEnumerator SeverIp()
	{
		if (NetManager.Instance.Connect(true))
		{
			while (!NetManager.Instance.IsConnected())
			{
				yield return null;
			}
			SendPacket.Instance.SysteminfoReq(
				delegate(object data) {
					LogoChange(data);
				});
		}
		else       
		{
			Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("111"), Application.Quit);
			MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
		}
	}

	public void LogoChange(object data)
	{
		TableManager.Instance.InitBanner();
		if (PlayerPrefs.HasKey("Language"))
		{
			Localization.language = PlayerPrefs.GetString("Language");
			Invoke("LogoOff", 2.0f);
		}
		else
		{
			Invoke("ShowLanguagePanel", 2.0f);
		}
	}

	void ShowLanguagePanel()
	{
		LanguagePanel.SetActive(true);
	}

	public void SetLanguage()
	{
		// The clicked button's object name is used as the language name.
		TableManager.Instance.SetLanguage(UIPlayAnimation.current.name);
		LanguagePanel.SetActive(false);
		LogoOff();
	}

	void LogoOff()
	{
		TableManager.Instance.ShowBanner();
		LogoPanel.gameObject.SetActive(false);
		LoginBtn.SetActive(true);
		if (PlayerPrefs.HasKey("LoginType"))
		{
			if (PlayerPrefs.GetInt("LoginType") == 0)
			{
				SendPacket.Instance.LoginReq(PlayerPrefs.GetString("GuestID"), "Guest");
			}
			else
			{
				GameCenterLogin();
			}
		}
		else
		{
			LoginPanel.SetActive(true);
			TouchText.SetActive(false);
			GoogleLoginBtn.SetActive(true);
		}
	}
	
	public void GusetLogin()
	{
		if (isLogin)
		{
			return;
		}
		Util.ShowMessageBox(eMessageBoxType.TwoBtnBox, Localization.Get("56"), null, GusetLoginOk);
		MessageBox.Instance_.OneBtnText.text = Localization.Get("27");
		MessageBox.Instance_.TwoBtnText.text = Localization.Get("34");
	}

	/// <summary>
	/// A new guest login sends an empty id, unlike the automatic path in LogoOff, which sends the
	/// stored GuestID.
	/// </summary>
	public void GusetLoginOk()
	{
		isLogin = true;
		LoginPanel.SetActive(false);
		TouchText.SetActive(true);
		PlayerPrefs.SetInt("LoginType", 0);
		SendPacket.Instance.LoginReq(string.Empty, "Guest");
	}
	
	public void GameCenterLogin()
	{
		if (isLogin)
		{
			return;
		}
		isLogin = true;
		LoginPanel.SetActive(false);
		Social.localUser.Authenticate((bool success) => {
			if (success)
			{
				TouchText.SetActive(true);
				PlayerPrefs.SetInt("LoginType", 1);
				SendPacket.Instance.LoginReq(Social.localUser.id, Social.localUser.userName);
			}
			else
			{
				// Clearing isLogin and reopening the panel lets the user try again after a failed
				// authentication.
				isLogin = false;
				LoginPanel.SetActive(true);
			}
		});
	}

    public void MoveLobby()
    {
        // IsLogin on TableManager, not isLogin here, gates the scene change.
        if (!TableManager.Instance.IsLogin)
        {
            return;
        }
        Application.LoadLevel("Lobby");
    }
	
}
