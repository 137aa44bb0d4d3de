/*
 * Fills one selectable row of a card-design list from CardIconTable: four icon sprites and a text
 * that shows either a bonus or the unlock cost. The static SelectCardInfo is shared by every row,
 * so selecting a row hides the highlight of the row picked before it. The chosen index is written
 * to LobbyManager.CardIndex.
 */
using UnityEngine;

public class CardListItem : UICustomItemBase
{
    /// <summary>
    /// Shared by all rows: the highlight object of the row selected last, or null until a row
    /// matches or is clicked.
    /// </summary>
    public static GameObject SelectCardInfo = null;

    public int index;
    public UISprite[] IconList = new UISprite[4];
    public GameObject SelectImage;
    public UILabel LockPointText;
    private CardIconData cardIcon;

    public override void InitItem(object info)
    {
        // The item data arrives as an object whose text form must parse as an int, or int.Parse
        // throws.
        index = int.Parse(info.ToString());

        if (Singleton<TableManager>.Instance.CardIconTable.TryGetValue(index, out cardIcon))
        {
            // Only IconTypeList entries 1 to 4 are read, into IconList slots 0 to 3.
            for (int i = 1; i < 5; i++)
            {
                IconList[i - 1].spriteName = cardIcon.IconTypeList[i];
            }

            // Rows whose Index is at or below BuyCardIndex show the bonus (when there is one); the
            // rest show OpenPoint and BonusPercent. For example, with BuyCardIndex 3, row 2 takes
            // this branch and row 5 takes the else branch.
            if (cardIcon.Index <= Singleton<UserInfoManager>.Instance.BuyCardIndex)
            {
                if (cardIcon.BonusPercent > 0)
                {
                    LockPointText.text = string.Format(Localization.Get("36"), cardIcon.BonusPercent);
                }
                else
                {
                    LockPointText.text = string.Empty;
                }
            }
            else
            {
                LockPointText.text = string.Format(Localization.Get("33"), cardIcon.OpenPoint, cardIcon.BonusPercent);
            }
        }

        if (Singleton<LobbyManager>.Instance.CardIndex == index)
        {
            SelectCardInfo = SelectImage;
            SelectImage.SetActive(true);
        }
        else
        {
            SelectImage.SetActive(false);
        }
    }

    public void SelectCard()
    {
        Singleton<LobbyManager>.Instance.CardIndex = index;

        // Turns off the previous row's highlight before this row claims the shared slot.
        if (SelectCardInfo != null)
        {
            SelectCardInfo.SetActive(false);
        }

        SelectCardInfo = SelectImage;
        SelectImage.SetActive(true);
    }
}
