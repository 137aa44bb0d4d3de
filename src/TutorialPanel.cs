/*
 * Steps through the tutorial pages one at a time. Each enable starts again from the first page,
 * and passing the last page hides the panel and stores Tutorial = 1 in PlayerPrefs.
 */
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
    int currPage = 0;
    public GameObject[] PageList = new GameObject[3];

    void OnEnable()
    {
        for (int i = 0; i < PageList.Length; i++)
        {
            PageList[i].SetActive(false);
        }

        currPage = 0;
        PageList[currPage].SetActive(true);
    }

    public void NextPage()
    {
        PageList[currPage].SetActive(false);

        currPage++;

        // Only going past the last page closes the panel; for example, with three pages the third
        // NextPage call closes it.
        if (currPage >= PageList.Length)
        {
            gameObject.SetActive(false);
            PlayerPrefs.SetInt("Tutorial", 1);
        }
        else
        {
            PageList[currPage].SetActive(true);
        }
    }
}
