using UnityEngine;
using System;
using System.Collections.Generic;

#region 공용 함수

public class Util 
{
	public static void FindNameObj(GameObject obj, string objName)
	{
		// The search includes inactive children and obj itself; only the first name containing
		// objName is activated.
		Transform[] t = obj.GetComponentsInChildren<Transform>(true);
		foreach(Transform tr in t)
		{
			if(tr.name.Contains(objName) == true)
			{
				tr.gameObject.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// 메세지 박스 생성
	/// </summary>
	/// <param name="type">종류</param>
    /// <param name="description">띄울 메세지</param>
	/// <param name="one">왼쪽 버튼 메세지</param>
	/// <param name="two">오른쪽 버튼 메세지</param>
	public static void ShowMessageBox(eMessageBoxType type, string description, NoMessage one = null, NoMessage two = null)
	{
		// Only one message box exists at a time; a call while one is open is dropped, not queued.
		if(MessageBox.Instance_ != null)
			return;

		GameObject go = NGUITools.AddChild(Camera.main.gameObject, Resources.Load("Prefab/Messagebox") as GameObject);
		if(go.GetComponent<MessageBox>() != null)
			go.GetComponent<MessageBox>().ShowMessageBox(type, description, one, two);
	}

    public static void ShowPopUpBox(string description)
    {
		if(PopUpMessageBox.PopUp != null)
			return;

		GameObject go = NGUITools.AddChild(Camera.main.gameObject, Resources.Load("Prefab/Messagebox_game_text") as GameObject);
        if (go.GetComponent<PopUpMessageBox>() != null)
            go.GetComponent<PopUpMessageBox>().ShowPopUpBox(description);
    }

    public static void ShowNotceBox(string description)
    {
		// An open notice is reused and the text queued for it instead of opening a second one.
		if(PopUpMessageBox.Notice == null)
		{
            GameObject go = NGUITools.AddChild(Camera.main.gameObject, Resources.Load("Prefab/Messagebox_game_notice") as GameObject);
            if (go.GetComponent<PopUpMessageBox>() != null)
                go.GetComponent<PopUpMessageBox>().ShowNoticeBox(description);
        }
		else
		{
            PopUpMessageBox.Notice.ShowNoticeBox(description);
		}
    }

	// Each value draws one random key the first time it is compared in a frame, so a sort using
	// this compares consistently and yields an even shuffle, and a sort in a later frame a new one.
	static Dictionary<int, float> sortKeys = new Dictionary<int, float>();
	static int sortFrame = -1;

	static float SortKey(int value)
	{
		if (sortFrame != Time.frameCount)
		{
			sortKeys.Clear();
			sortFrame = Time.frameCount;
		}
		if (!sortKeys.ContainsKey(value))
			sortKeys[value] = UnityEngine.Random.Range(0f, 1f);
		return sortKeys[value];
	}

	public static int CardListSort(CardListData a, CardListData b)
	{
		return a.Index == b.Index ? 0 : SortKey(a.Index).CompareTo(SortKey(b.Index));
	}

	public static int CardListSort(int a, int b)
	{
		return a == b ? 0 : SortKey(a).CompareTo(SortKey(b));
	}

	/// <summary>
	/// 전송 시키기위한 문자열 변환
	/// </summary>
	public static string SendString(string sendString)
	{
		byte[] charData = System.Text.Encoding.UTF8.GetBytes(sendString);
		return System.Convert.ToBase64String(charData);
	}

	/// <summary>
	/// 수신한 문자열 변환
	/// </summary>
	public static string ReceiveString(string receiveString)
	{
		// Throws FormatException if the input is not valid Base64.
		var encodedDataAsBytes = System.Convert.FromBase64String(receiveString);
		return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
	}


	public static void SetGradeImage(UISprite Image, int weekPoint)
	{
		if (weekPoint < 50000)
		{
			Image.gameObject.SetActive(false);
			return;
		}
		else
		{
			Image.gameObject.SetActive(true);

			// Lower bounds are inclusive: 200000 shows silver, 199999 copper.
			if (weekPoint >= 50000 && weekPoint < 200000)
			{
				Image.spriteName = "f_gradecircle_copper";
			}
			else if (weekPoint >= 200000 && weekPoint < 500000)
			{
				Image.spriteName = "f_gradecircle_silver";
			}
			else if (weekPoint >= 500000)
			{
				Image.spriteName = "f_gradecircle_gold";
			}
		}
	}
}


#endregion
