/*
 * Offers the player one random bonus item per showing and hands it to the current spawn when
 * accepted. ShowItemQueuer rolls the item, shows the one-time tutorial for the hammer, sets the
 * icon and quantity, animates in and starts a 60 s timeout. QueueItem or the timeout then hides it
 * again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemQueuer : MonoBehaviour {

    int level;
    [SerializeField]
    Sprite[] sprite;
    [SerializeField]
    Text qtyText;

	public void ShowItemQueuer () {
        // Integer Random.Range excludes 102, so level is 99, 100 or 101, matched to sprite[0],
        // sprite[1] and sprite[2] below.
        level = Random.Range(99, 102);

        MagicHammerTutorialCheck();

        transform.GetChild(0).GetComponent<Image>().sprite = (level == 99 ? sprite[0]: (level == 100 ? sprite[1]:sprite[2]));
        UpdateQtyText();
        gameObject.SetActive(true);
        GUIAnimSystem.Instance.MoveIn(transform);
        StartCoroutine("MoveOutIn");
    }

    void UpdateQtyText()
    {
        if (level == 101)
        { 
            qtyText.text = "x 1";
        }else
        {
            qtyText.text = "x 3";
        }
    }

    void MagicHammerTutorialCheck()
    {
        // The preference defaults to 1, so the message shows on the first 101 roll and the stored
        // 0 suppresses it afterwards.
        if (level == 101 && PlayerPrefs.GetInt("magic_hammer_tutorial", 1) == 1)
        {
            PlayerPrefs.SetInt("magic_hammer_tutorial", 0);
            GameController.instance.hud.ShowMessageBox("Magic Hammer!\n Use it to move an object to another location.\n Click on the tab at the bottom to use it. It can also be found in the store");
        }
    }

	public void HideItemQueuer()
	{
        StopCoroutine("MoveOutIn");
		GUIAnimSystem.Instance.MoveOut(transform);
	}

    IEnumerator MoveOutIn()
    {
        yield return new WaitForSeconds(60.0f);
        MyAnalytics.LogClick("fail_itemQueuer_" + level);
        HideItemQueuer();
    }

    public void QueueItem()
    {
        // level stays 0 until ShowItemQueuer first runs, so an earlier call does nothing.
        if(level == 0)
        {
            return;
        }
        HideItemQueuer();
        MyAnalytics.LogClick("itemQueuer_" + level);
        SoundController.instance.PlaySweet();
        // 101 is placed directly as the current item; 99 and 100 go through AddToQueue with 2 as
        // its second argument.
        if (level == 101)
        {
            GameController.instance.currentSpawn.SetItem(level, true, false);
        }else
        {
            GameController.instance.currentSpawn.AddToQueue(level, 2);
        }
        GameController.instance.ads.ShowNoRewardAd();
    }
}
