/*
 * Shows a card that flips from its back to its face. SetCardImage loads one icon per table count
 * onto the card, hidden behind the back sprite at depth 100, then plays the rotation tween
 * forward. When the tween finishes, DownBgImage swaps in the front sprite below the icons and
 * plays the tween back. Reset restores the back sprite and destroys the queued icons so the card
 * can be reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Card : MonoBehaviour 
{
	public UISprite			BgImage;
	public TweenRotation	tweenRot;
	
	private bool			isBgRot;
	private int				depth;
	public int				index;
	
	private Queue<GameObject> IconList = new Queue<GameObject>();
	
	// Use this for initialization
	public void Awake () 
	{
		BgImage.spriteName = Singleton<TableManager>.Instance.CardIconTable[ Singleton<UserInfoManager>.Instance.CardIndex ].CardBack;
	}
	
	public void SetCardImage( int cardIndex , int openCount )
	{
		index = cardIndex;
		CardListData carddata = Singleton<TableManager>.Instance.CardListTable[ index ];
		var iconName = Singleton<TableManager>.Instance.CardIconTable[ Singleton<UserInfoManager>.Instance.CardIndex ].IconTypeList[ carddata.IconType ];
		// Each open gets its own depth band: openCount 3 puts the icons at 6 and the face at 5, so
		// later cards draw above earlier ones.
		depth = openCount * 2;

		for( int j = 0 ; j < carddata.IconCount ; ++j )
		{
			var icon = Singleton<ResourceManager>.Instance.Load("Prefab/CardIconImage");
			icon.transform.parent = transform;
			icon.transform.localScale = Vector3.one;
			icon.transform.localPosition = IconPos( Singleton<TableManager>.Instance.IconPosTable[carddata.IconCount].IconPos[ j ] );
			if( icon.GetComponent<UISprite>() != null )
			{
				icon.GetComponent<UISprite>().spriteName = iconName;
				icon.GetComponent<UISprite>().depth = depth;
			}
			IconList.Enqueue( icon );
		}
		BgImage.depth = 100;
		tweenRot.SetOnFinished(DownBgImage);
		tweenRot.PlayForward();
	}
	
	void DownBgImage()
	{
		// The finish callback stays set during the reverse play, and this flag stops it flipping
		// again.
		if( isBgRot )
			return;
		
		BgImage.depth = depth - 1;
		BgImage.spriteName = "card_front";
		tweenRot.PlayReverse();
		isBgRot = true;
	}
	
	Vector3 IconPos( int index )
	{
		switch( index )
		{
		case 1:
			return (Vector3.left*33f) + (Vector3.up*53f);
		case 2:
			return (Vector3.right*33f) + (Vector3.up*53f);
		case 3:
			return Vector3.zero;
		case 4:
			return (Vector3.left*33f) + (Vector3.down*53f);
		case 5:
			return (Vector3.right*33f) + (Vector3.down*53f);
		}
		// Indexes outside 1 to 5 fall back to the center, like slot 3.
		return Vector3.zero;
	}

	public void Reset()
	{
		index = 0;
		isBgRot = false;
		BgImage.spriteName = Singleton<TableManager>.Instance.CardIconTable[ Singleton<UserInfoManager>.Instance.CardIndex ].CardBack;
		
		// The count is read once because dequeuing shrinks the queue.
		var count = IconList.Count;
		for( int i = 0 ; i < count ; ++i )
			Destroy( IconList.Dequeue() );
	}
}
