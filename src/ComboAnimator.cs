/*
 * Caches its GameObject in Awake, then deactivates it and logs when onCompleteComboAnimation is
 * called.
 */
using UnityEngine;

public class ComboAnimator : MonoBehaviour
{
    private GameObject mGameObject = null;

    void Awake(){
        this.mGameObject = this.gameObject;
    }

    public void onCompleteComboAnimation(){
        this.mGameObject.SetActive(false);
        Debug.Log("complete");
    }
}
