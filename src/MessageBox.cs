/*
 * Shows a modal box with one or two buttons and allows only one box at a time through the static
 * Instance_ slot. ShowMessageBox claims the slot, turns on the button objects and stores the
 * callbacks. Each button handler calls Close, which destroys the box and frees the slot, before it
 * runs its stored callback.
 */
using UnityEngine;

public class MessageBox : MonoBehaviour 
{
  public GameObject OneBoxObj;
  public GameObject TwoBoxObj;

  public UILabel DescriptionText;
  public UILabel OneBtnText;
  public UILabel TwoBtnText;

  private NoMessage OneMessage;
  private NoMessage TwoMessage;

  public static MessageBox Instance_ = null;
  public void ShowMessageBox(eMessageBoxType type, string description, NoMessage one = null, NoMessage two = null)
  {
    // Any request while a box is open is dropped, even on a different MessageBox object.
    if (Instance_ != null)
      return;

    Instance_ = this;

    switch (type)
    {
      case eMessageBoxType.OneBtnBox: OneBoxObj.SetActive(true);
        // Subtracting its own x moves the single button to x = 0, e.g. x = -120 becomes 0.
        OneBoxObj.transform.localPosition -= Vector3.right * OneBoxObj.transform.localPosition.x;
        break;
      case eMessageBoxType.TwoBtnBox: OneBoxObj.SetActive(true);
                                      TwoBoxObj.SetActive(true);
        break;
    }

    if (description != null)
      DescriptionText.text = description;      

    if (one != null)
      OneMessage = one;

    if (two != null)
      TwoMessage = two;

  }

  public void OneBtnClick()
  {
    Close();
    if (OneMessage != null)
      OneMessage();
  }

  public void TwoBtnClick()
  {
    Close();
    if (TwoMessage != null)
      TwoMessage();
  }

  public void Close()
  {
    if (Instance_ != null)
    {
      Destroy(this.gameObject);
      Instance_ = null;
    }
  }
}
