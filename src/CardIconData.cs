/*
 * Turns JSON table rows into plain data objects for card icon settings, card list entries and icon
 * position lists, each filled entirely in its constructor from one JSONNode.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class CardIconData 
{
  public int Index;
  public long OpenPoint;
  public int BonusPercent;
  public string CardBack;
  public Dictionary<int, string> IconTypeList = new Dictionary<int, string>();

  public CardIconData(JSONNode node)
  {
    Index = node["Index"].AsInt;
    OpenPoint = long.Parse(node["OpenPoint"]);
    BonusPercent = node["BonusPercent"].AsInt;
    CardBack = node["CardBack"].Value;
    // Runs i = 1 to 4, so the dictionary holds exactly keys 1 to 4, mapped to the IconType1 to
    // IconType4 strings.
    for (int i = 1; i < 5; i++)
    {
      IconTypeList.Add(i, node[string.Format("IconType{0}", i)]);
    }
  }
}

public class CardListData 
{
  public int Index;
  public int IconType;
  public int IconCount;

  public CardListData(JSONNode node)
  {
    Index = node["Index"].AsInt;
    IconType = node["IconType"].AsInt;
    IconCount = node["IconCount"].AsInt;
  }
}

public class IconPosData
{
  public int Index;
  public List<int> IconPos = new List<int>();

  public IconPosData(JSONNode node)
  {
    Index = node["Index"].AsInt;
    string posIndex = node["PosIndex"];
    // PosIndex is a colon-separated list, e.g. "3:7:12" gives IconPos [3, 7, 12] in the same
    // order.
    var posList = posIndex.Split(':');
    for (int i = 0; i < posList.Length; i++)
    {
      IconPos.Add(int.Parse(posList[i]));
    }
  }
}
