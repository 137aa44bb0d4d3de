/*
 * Drives one seat at the table: name and grade, hand count, the face-up pile, emoticons, and bell
 * presses for computer seats. Card objects exist only for animation; the counts live in CardCount
 * and OpenCardCount. A newly opened card sits in PrevOpenCard until OpenCardChange moves it into
 * OpenCard 0.5 s later. OpenCardChange and BellHitDelay are started by name, so StopCoroutine with
 * the same string can cancel a pending hand-over or press.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Protocol;

public class PlayerPanel : MonoBehaviour
{
    public response_room_info_from_server.user_list PlayerInfo;
    public int CardCount;
    public UISprite Photo;
    public GameObject PhotoShadow;
    public UISprite EmoticonImage;
    public UISprite LineImage;
    public UISprite PhotoBg;
    public UILabel NameText;
    public UILabel CardCountText;
    public Transform CardListPos;
    public Transform OpenCardPos;
    public GameObject BgImage;
    public GameObject CardBgImage;
    public int OpenCardCount;
    public bool IsAi;
    public bool IsDrop;

    /// <summary>
    /// The newest face-up card, held only until the 0.5 s hand-over moves it into OpenCard.
    /// </summary>
    private GameObject PrevOpenCard;
    /// <summary>
    /// Face-up cards already handed over; after each hand-over it holds just the latest one.
    /// </summary>
    private List<GameObject> OpenCard = new List<GameObject>();
    /// <summary>
    /// For computer seats, a false-press chance in percent drawn once from 0 to 20 and compared
    /// against Random.Range(0, 100) in BellHitCheck.
    /// </summary>
    private float missHit;

    private void Awake()
    {
        CardCountText.text = string.Empty;
        IsDrop = false;
    }

    public void SetInfo(response_room_info_from_server.user_list info)
    {
        PlayerInfo = info;
        IsAi = PlayerInfo.m_AI;

        // Computer seats are named by seat number and take the local user's WeekPoint for their
        // grade image. Human seats use their nickname, shown yellow for the local user.
        if (PlayerInfo.m_AI)
        {
            NameText.text = string.Format("Player{0}", PlayerInfo.m_UserIndex);

            missHit = Random.Range(0, 20.0f);
            Util.SetGradeImage(LineImage, Singleton<UserInfoManager>.Instance.WeekPoint);
        }
        else
        {
            NameText.text = Util.ReceiveString(PlayerInfo.m_NickName);

            if (PlayerInfo.m_Guid == Singleton<UserInfoManager>.Instance.Guid)
            {
                NameText.color = Color.yellow;
            }
            else
            {
                NameText.color = Color.white;
            }
            Util.SetGradeImage(LineImage, PlayerInfo.m_WeekPoint);
        }

        PhotoBg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds one to the hand count and flies the card to the hand over 0.5 s while it shrinks to
    /// 0.85; CardDepthChange then destroys the card object.
    /// </summary>
    public void SetCardList(GameObject card)
    {
        CardCount++;
        CardCountText.text = CardCount.ToString();
        card.transform.parent = CardListPos;

        if (CardCount == 0)
        {
            CardBgImage.SetActive(false);
        }
        else
        {
            CardBgImage.SetActive(true);
        }

        iTween.MoveTo(card, CardListPos.position, 0.5f);
        iTween.ScaleTo(card, Vector3.one * 0.85f, 0.5f);
        StartCoroutine(CardDepthChange(card));
    }

    private IEnumerator CardDepthChange(GameObject card)
    {
        Singleton<TableManager>.Instance.SoundPlay("Swipe");

        if (card.GetComponent<Card>() != null)
        {
            // Depth 100 keeps the flying card above the rest, and it is destroyed 1 s later.
            card.GetComponent<Card>().BgImage.depth = 100;
        }

        yield return new WaitForSeconds(1);
        NGUITools.Destroy(card);
    }

    public void CardOpen(int index)
    {
        // Only one face-up card is kept as PrevOpenCard; a card still waiting to be handed over is
        // dropped, and its hand-over stopped, before the new one is made.
        if (PrevOpenCard != null)
        {
            StopCoroutine("OpenCardChange");
            Destroy(PrevOpenCard);
            PrevOpenCard = null;
        }

        // The new card starts at the hand position and flies to OpenCardPos, growing from 0.85 to
        // 1.6 over 0.3 s. The updated OpenCardCount is passed on to SetCardImage.
        PrevOpenCard = Singleton<ResourceManager>.Instance.Load("Prefab/Card");
        PrevOpenCard.transform.parent = OpenCardPos;
        PrevOpenCard.transform.position = CardListPos.position;
        PrevOpenCard.transform.localScale = Vector3.one * 0.85f;

        OpenCardCount++;

        if (PrevOpenCard.GetComponent<Card>() != null)
        {
            PrevOpenCard.GetComponent<Card>().SetCardImage(index, OpenCardCount);
        }

        iTween.MoveTo(PrevOpenCard, OpenCardPos.position, 0.3f);
        iTween.ScaleTo(PrevOpenCard, Vector3.one * 1.6f, 0.3f);

        BgImage.SetActive(true);

        Singleton<TableManager>.Instance.SoundPlay("CARD");
        // Started by name so CardOpen and BellSuccess can stop it with the same string.
        StartCoroutine("OpenCardChange");
    }

    //카드가 내 앞으로 나온후 일정시간 지난후 밑으로 뿌림
    private IEnumerator OpenCardChange()
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < OpenCard.Count; i++)
        {
            NGUITools.Destroy(OpenCard[i]);
        }
        OpenCard.Clear();

        // Older face-up objects are destroyed first, so only the card just opened stays below the
        // next one.
        OpenCard.Add(PrevOpenCard);
        PrevOpenCard = null;
    }

    /// <summary>
    /// Creates a fresh card at startPos at the 1.6 open-pile scale and flies it into the hand. The
    /// counts are not touched; SetCardCount sets them.
    /// </summary>
    private void CardMove(Transform startPos)
    {
        GameObject card = Singleton<ResourceManager>.Instance.Load("Prefab/Card");

        card.transform.parent = CardListPos;
        card.transform.position = startPos.position;
        card.transform.localScale = Vector3.one * 1.6f;

        iTween.MoveTo(card, CardListPos.position, 0.5f);
        iTween.ScaleTo(card, Vector3.one * 0.85f, 0.5f);

        Singleton<TableManager>.Instance.SoundPlay("Swipe");

        if (card.GetComponent<Card>() != null)
        {
            card.GetComponent<Card>().Reset();
        }
    }

    public void ResetCard()
    {
        OpenCardCount = 0;
        CardMove(OpenCardPos);
    }

    public void BellSuccess(Transform startCardPos)
    {
        CardMove(startCardPos);
    }

    /// <summary>
    /// Used on a seat whose pile was taken: clears the pile, cancels a pending hand-over and, for
    /// computer seats, a pending press.
    /// </summary>
    public void BellSuccess()
    {
        OpenCardReset();
        StopCoroutine("OpenCardChange");
        if (IsAi)
        {
            StopCoroutine("BellHitDelay");
        }
    }

    public void SetCardCount(int count)
    {
        CardCount = count;
        CardCountText.text = count.ToString();
        if (CardCount == 0)
        {
            CardBgImage.SetActive(false);
        }
        else
        {
            CardBgImage.SetActive(true);
        }
    }

    /// <summary>
    /// Gives one card to every listed seat except this one and seats marked dropped. For example,
    /// with seats 1, 2, 3 listed, this seat 2, and seat 3 dropped, only seat 1 receives a card.
    /// </summary>
    public void BellFail(List<report_hit_bell_info_from_server.card_count> cardCountList)
    {
        for (int i = 0; i < cardCountList.Count; i++)
        {
            if (cardCountList[i].m_UserIndex == PlayerInfo.m_UserIndex || Singleton<GameManager>.Instance.PlayerList[cardCountList[i].m_UserIndex - 1].IsDrop)
            {
                continue;
            }

            GameObject card = Singleton<ResourceManager>.Instance.Load("Prefab/Card");

            card.transform.parent = CardListPos;
            card.transform.localPosition = Vector3.zero;
            card.transform.localScale = Vector3.one * 0.85f;

            Singleton<GameManager>.Instance.PlayerList[cardCountList[i].m_UserIndex - 1].SetCardList(card);
        }

        if (IsAi)
        {
            StopCoroutine("BellHitDelay");
        }
    }

    public void Drop()
    {
        IsDrop = true;
        OpenCardReset();
    }

    public void SetEmoticon(int emoticon)
    {
        EmoticonImage.gameObject.SetActive(true);
        EmoticonImage.spriteName = string.Format("f_user_face_{0}", emoticon);
        // Each call schedules its own hide 2 s later.
        Invoke("HideEmoticon", 2);
    }

    private void HideEmoticon()
    {
        EmoticonImage.gameObject.SetActive(false);
    }

    public void BellHitCheck(bool isState)
    {
        // A seat with no cards in hand or pile never presses.
        if (CardCount + OpenCardCount <= 0)
        {
            return;
        }

        // Any press already pending is cancelled, so each opened card leaves at most one press
        // waiting. When the totals match, the press follows after 0.7 to 1.5 s. Otherwise a false
        // press happens with a missHit percent chance, and only if some total is one away from
        // RuleCount, after 0.5 to 1.0 s. For example, with missHit 12, RuleCount 5 and totals
        // {A:4}, the chance is 12%.
        StopCoroutine("BellHitDelay");
        if (isState)
        {
            StartCoroutine("BellHitDelay", Random.Range(0.7f, 1.5f));
        }
        else
        {
            if (missHit > Random.Range(0, 100.0f) && RuleCountRange())
            {
                StartCoroutine("BellHitDelay", Random.Range(0.5f, 1.0f));
            }
        }
    }

    /// <summary>
    /// True if any icon total differs from RuleCount by exactly 1, in either direction.
    /// </summary>
    private bool RuleCountRange()
    {
        foreach (int cardCount in Singleton<GameManager>.Instance.CardCheckList.Values)
        {
            int count = Singleton<GameManager>.Instance.RuleCount - cardCount;

            if (Mathf.Abs(count) == 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The press is sent for this seat's user index once the delay ends.
    /// </summary>
    private IEnumerator BellHitDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        Singleton<SendPacket>.Instance.AiHitBellReq(PlayerInfo.m_UserIndex);
    }

    /// <summary>
    /// Clears the pile count and destroys every face-up object, including one still waiting for its
    /// hand-over.
    /// </summary>
    public void OpenCardReset()
    {
        OpenCardCount = 0;
        if (OpenCard.Count > 0)
        {
            for (int i = 0; i < OpenCard.Count; i++)
            {
                NGUITools.Destroy(OpenCard[i]);
            }
            OpenCard.Clear();
        }

        if (PrevOpenCard != null)
        {
            NGUITools.Destroy(PrevOpenCard);
            PrevOpenCard = null;
        }
    }
}
