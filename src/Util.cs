using UnityEngine;
using System;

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

	public static int CardListSort(CardListData a, CardListData b)
	{
		// Range with int bounds excludes the upper bound, so distinct entries compare as -1, 0 or
		// 1 at random and a sort using this yields a shuffled order.
		return a.Index == b.Index ? 0 : UnityEngine.Random.Range(-1, 2);
	}

	public static int CardListSort(int a, int b)
	{
		return a == b ? 0 : UnityEngine.Random.Range(-1, 2);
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
