/*
 * A singleton kept across scene loads that, on Awake, fills the card icon, card list and icon
 * position tables from JSON files in Resources and loads the string table into Localization. It
 * also owns the banner and interstitial ads, escape-key handling for the Lobby and Game scenes,
 * sound playback gated by IsSound, language switching and the relogin flow. Relogin shows a
 * loading box, reconnects if needed, sends the login, and waits for IsLogin to become true before
 * removing the box and loading the Lobby scene.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;
using System.Collections;
using System.Collections.Generic;
using Protocol;
using System.Linq;
using SimpleJSON;

public class TableManager : Singleton<TableManager>
{
	public Dictionary<int, CardIconData> CardIconTable = new Dictionary<int, CardIconData>();
	public Dictionary<int, CardListData> CardListTable = new Dictionary<int, CardListData>();
	public Dictionary<int, IconPosData> IconPosTable = new Dictionary<int, IconPosData>();

	public string bannerUnitId = string.Empty;
	public string adUnitId = string.Empty;
	BannerView bannerView;
	InterstitialAd interstitial;
	
	public bool IsLogin;
	GameObject LoadingBox;
	
	public static bool IsSound = true;

	void Awake()
	{
		DontDestroyOnLoad(this);
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		TableLoad(FileLoad("Table/CardIconTable"), TableType.CARD_ICON);
		TableLoad(FileLoad("Table/CardListTable"), TableType.CARD_LIST);
		TableLoad(FileLoad("Table/IconPosTable"), TableType.ICON_POS);
		TableLoad(FileLoad("Table/StringTable"), TableType.STRING);
	}
	
	void Start()
	{
	}

	protected override void OnDestroy()
	{
		if (bannerView != null)
		{
			bannerView.Destroy();
		}
		bannerView = null;

		if (interstitial != null)
		{
			interstitial.Destroy();
		}
		interstitial = null;

		instance_ = null;
	}

	/// <summary>
	/// Returns false for a missing or empty file or a JSON root that is not an array. Each table is
	/// cleared first and keyed by the element's Index, so a repeated Index makes Dictionary.Add
	/// throw and stops the load part way.
	/// </summary>
	bool TableLoad(TextAsset strData, TableType type)
	{
		if (strData == null || string.IsNullOrEmpty(strData.text))
        {
			return false;
        }

		if (type == TableType.STRING)
		{
			return Localization.LoadCSV(strData, false);
		}

		JSONNode json = JSONNode.Parse(strData.text);
		JSONArray jsonArray = json.AsArray;
		
		if (jsonArray == null)
        {
			return false;
        }
		
		switch (type)
		{
			case TableType.CARD_ICON:
				CardIconTable.Clear();
				foreach (JSONNode data in jsonArray)
				{
					CardIconData table = new CardIconData(data);
					CardIconTable.Add(table.Index, table);
				}
				break; 
			case TableType.CARD_LIST:
				CardListTable.Clear();
				foreach (JSONNode data in jsonArray)
				{
					CardListData table = new CardListData(data);
					CardListTable.Add(table.Index, table);
				}
				break;
			case TableType.ICON_POS:
				IconPosTable.Clear();
				foreach (JSONNode data in jsonArray)
				{
					IconPosData table = new IconPosData(data);
					IconPosTable.Add(table.Index, table);
				}
				break;
		}
		
		return true;
	}
	
	TextAsset FileLoad(string fileName)
	{
		return Resources.Load(fileName) as TextAsset;
	}

	public void InitBanner()
	{
		// Created once; after a failed load or after being closed the interstitial starts loading
		// a new ad straight away, ready for a later ShowInterstitial.
		if (interstitial == null)
		{
			interstitial = new InterstitialAd(adUnitId);
			interstitial.AdFailedToLoad += (sender, args) => {
				AdRequest adRequest = new AdRequest.Builder().Build();
				interstitial.LoadAd(adRequest);
			};
			interstitial.AdClosed += (sender, args) => {
				AdRequest adRequest = new AdRequest.Builder().Build();
				interstitial.LoadAd(adRequest);
			};
			AdRequest request = new AdRequest.Builder().Build();
			interstitial.LoadAd(request);
		}

		// The banner is only created here and is shown once an ad arrives via BannerLoad;
		// ShowBanner needs this to have run, as LoginManager ensures by calling InitBanner before
		// LogoOff.
		if (bannerView == null)
		{
			bannerView = new BannerView(bannerUnitId, AdSize.SmartBanner, AdPosition.Top);
			bannerView.AdLoaded += BannerLoad;
		}
	}

	public void ShowBanner()
	{
		AdRequest request = new AdRequest.Builder().Build();
		bannerView.LoadAd(request);
	}

	void BannerLoad(object sender, EventArgs args)
	{
		bannerView.Show();
	}
	
	public void ShowInterstitial()
	{
		// With no ad ready nothing is shown this time; a load starts for a later call.
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
		}
		else
		{
			AdRequest request = new AdRequest.Builder().Build();
			interstitial.LoadAd(request);
		}
	}

	void Update()
	{
		if( Input.GetKeyDown("escape") )
		{
			// An open message box takes the escape press first and is answered through its single
			// button.
			if (MessageBox.Instance_ != null)
			{
				MessageBox.Instance_.OneBtnClick();
			}
			else if (Application.loadedLevelName == "Lobby")
			{
				// The game type panel is the lobby root: back there asks to quit, elsewhere it
				// returns to the main panel.
				if (LobbyManager.Instance.PanelList[(int)Panel.GameType].activeInHierarchy)
				{
					Util.ShowMessageBox(eMessageBoxType.TwoBtnBox, Localization.Get("25"), null, GameQuit);
					MessageBox.Instance_.OneBtnText.text = Localization.Get("27");
					MessageBox.Instance_.TwoBtnText.text = Localization.Get("26");
				}
				else
				{
					LobbyManager.Instance.MainRoomPanel();
				}
			}
			else if (Application.loadedLevelName == "Game")
			{
				Util.ShowMessageBox(eMessageBoxType.TwoBtnBox, Localization.Get("28"), null, GameManager.Instance.LeaveRoom);
				MessageBox.Instance_.OneBtnText.text = Localization.Get("27");
				MessageBox.Instance_.TwoBtnText.text = Localization.Get("19");
			}
		}
	}

	void GameQuit()
	{
		Application.Quit();
	}

	public void SoundPlay(string soundName)
	{
		if (IsSound)
		{
			// The clip is loaded from Resources under Sound/ on each call, so a name Click becomes
			// Sound/Click.
			NGUITools.PlaySound(Resources.Load (string.Format ("Sound/{0}", soundName)) as AudioClip);
		}
	}
	
	public void SoundPlay(AudioClip soundClip, float volume = 1.0f)
	{
		if (IsSound)
		{
			NGUITools.PlaySound(soundClip, volume);
		}
	}
	
	public void SetLanguage(string language)
	{
		PlayerPrefs.SetString("Language", language);
		Localization.language = language;
		// Broadcasting OnLocalize lets labels already on screen pick up the new language.
		UIRoot.Broadcast("OnLocalize");
	}
	
	public void ReLogin()
	{
		IsLogin = false;
		if (LoadingBox != null)
		{
			GameObject.Destroy(LoadingBox);
		}
		// Any previous loading box is destroyed first, so only one is attached to the main camera.
		LoadingBox = NGUITools.AddChild(Camera.main.gameObject, Resources.Load("Prefab/LoadingBox") as GameObject);
		if (!NetManager.Instance.IsConnected())
		{
			StartCoroutine(ReConnected());
		}
		else
		{
			SendLogin();
		}
	}
	
	IEnumerator ReConnected() 
	{
		// If Connect returns false, the login is still sent without waiting.
		if (NetManager.Instance.Connect(true))
		{
			while (!NetManager.Instance.IsConnected())
			{
				yield return null;
			}
		}
		SendLogin();
	}
	
	void SendLogin()
	{
		if (PlayerPrefs.GetInt("LoginType") == 0)
		{
			SendPacket.Instance.LoginReq(PlayerPrefs.GetString("GuestID"), "Guest");
		}
		else
		{
			Social.localUser.Authenticate((bool success) => {
				if (success)
				{
					PlayerPrefs.SetInt("LoginType", 1);
					SendPacket.Instance.LoginReq(Social.localUser.id, Social.localUser.userName);
				}
				else
				{
					// A failed authentication offers a retry that runs ReLogin again.
					Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("61"), ReLogin);
					MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
				}
			});
		}
		// Started by name so that a retry replaces the waiting coroutine instead of adding one.
		StopCoroutine("LoadingBoxHide");
		StartCoroutine("LoadingBoxHide");
	}
	
	IEnumerator LoadingBoxHide()
	{
		// Polls each frame until IsLogin becomes true; until then the box stays and no scene
		// loads.
		while (!IsLogin)
		{
			yield return null;
		}
		
		GameObject.Destroy(LoadingBox);
		Application.LoadLevel("Lobby");
	}
}
