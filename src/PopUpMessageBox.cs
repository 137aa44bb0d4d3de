/*
 * Slides a text box up from the bottom edge of the UI, holds it, slides it back and destroys it.
 * Notices go through the static Notice slot and NoticeList queue: one requested while another is
 * showing is queued, and the showing object plays it afterwards, so texts appear in order on a
 * single object. Pop-ups use no queue, and PopUp only records the latest one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopUpMessageBox : MonoBehaviour 
{
  public UILabel MessageText;

  public static PopUpMessageBox PopUp = null;
  public static PopUpMessageBox Notice = null;
  public static Queue<string> NoticeList = new Queue<string>();
	// Use this for initialization
	void Awake () 
  {
    var uiRoot = NGUITools.FindInParents<UIRoot>(Camera.main.gameObject);
    // Half the active height below centre is the bottom edge, e.g. height 720 gives y = -360, and
    // the tween then rises 80 units to -280.
    transform.localPosition = Vector3.down * (uiRoot.activeHeight / 2);
    GetComponent<TweenPosition>().from = transform.localPosition;
    GetComponent<TweenPosition>().to = transform.localPosition + Vector3.up * 80f;
	}

  public void ShowNoticeBox(string description)
  {
    // If a notice is already showing, the text waits in the queue for that notice.
    if (Notice != null)
    {
      NoticeList.Enqueue(description);
      return;
    }
    else
      Notice = this;

    MessageText.text = description;     
    StartCoroutine(PlayIsNotice());
  }

  IEnumerator PlayIsNotice()
  {
    if (GetComponent<TweenPosition>() != null)
      GetComponent<TweenPosition>().PlayForward();

    yield return new WaitForSeconds(3f);

    if (GetComponent<TweenPosition>() != null)
      GetComponent<TweenPosition>().PlayReverse();

    yield return new WaitForSeconds(1f);

    // Each queued text reuses this object and restarts the coroutine, so the 3 second show and 1
    // second hide repeat for every text before the object is destroyed.
    if (NoticeList.Count > 0)
    {
      MessageText.text = NoticeList.Dequeue();
      StartCoroutine(PlayIsNotice());
    }
    else
    {
      NoticeList.Clear();
      Notice = null;
      UnityEngine.Object.DestroyObject(gameObject);
    }
  }

  public void ShowPopUpBox(string description)
  {
    PopUp = this;   
    MessageText.text = description;       
    StartCoroutine(PlayPopUp());
  }

  IEnumerator PlayPopUp()
  {
    if (GetComponent<TweenPosition>() != null)
      GetComponent<TweenPosition>().PlayForward();

    yield return new WaitForSeconds(2.5f);

    if (GetComponent<TweenPosition>() != null)
      GetComponent<TweenPosition>().PlayReverse();

    yield return new WaitForSeconds(1f);

    PopUp = null;
    UnityEngine.Object.DestroyObject(gameObject);
  }

}
