/*
 * One entry in a match list, showing its lock state, its labels and up to three earned stars.
 * updateUnlockedState shows or hides the elements for the locked or unlocked case and puts the
 * unlock star requirement on the lock image when locked. It then loads this item's star count for
 * the current big level at its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatchListItem : MonoBehaviour
{
    public int index;
    public Toggle toggle;

    public Text matchType;
    public Text fieldName;

    public Image lockImage;

    public bool unlockedState;

    public Image[] grayStars;
    public GameObject[] stars;
    int starCount = 0;

    public void updateUnlockedState(bool unlocked, int unlockStarNum)
    {
        unlockedState = unlocked;
        lockImage.gameObject.SetActive(!unlocked);
        // The toggle stays interactable even when the item is locked.
        toggle.interactable = true;
        Selected = false;

        if (unlocked)
        {
            fieldName.gameObject.SetActive(true);
            matchType.gameObject.SetActive(true);
            foreach (Image s in grayStars)
            {
                s.gameObject.SetActive(true);
                s.color = Color.white;
            }
        }
        else
        {
            lockImage.transform.Find("Text").GetComponent<Text>().text = unlockStarNum.ToString();
            fieldName.gameObject.SetActive(false);
            matchType.gameObject.SetActive(false);
            foreach (Image s in grayStars)
            {
                s.gameObject.SetActive(false);
            }
        }
        StarCount = LocalDB.getSubLevelStar(XGlobal.curBigLv, index);
    }

    public bool Selected
    {
        set
        {
            if (value || !unlockedState)
            {
                matchType.color = Color.black;
                fieldName.color = Color.black;
            }
            else
            {
                matchType.color = Color.black;
                fieldName.color = Color.black;
            }
        }
    }

    public int StarCount
    {
        get { return starCount; }
        // Shows the first n of three star objects: 2 turns on stars[0] and stars[1] and hides
        // stars[2]. Values above 3 show all three and values of 0 or less show none. stars needs
        // at least three entries.
        set
        {
            starCount = value;
            stars[0].SetActive(starCount > 0);
            stars[1].SetActive(starCount > 1);
            stars[2].SetActive(starCount > 2);
        }
    }
}
