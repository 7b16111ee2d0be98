/*
 * On Awake, stores the Mask sprite in the static PopupUIbase.maskSprite and starts a coroutine
 * that begins config loading, waits three seconds, shows the start screen and loads the Home
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InitScene : MonoBehaviour
{
	public Sprite Mask;
	public GameObject image;
    void Awake()
    {
        StartCoroutine(ChangeBackground());

        PopupUIbase.maskSprite = Mask;
    }

    IEnumerator ChangeBackground()
    {
        gameObject.GetComponent<AssetsLoadScript>().StartLoadConfig();
        yield return new WaitForSeconds(3);
		GameStart();
	}

    private void GameStart()
    {
        GameCenter.Single.ShowStart();
        SceneManager.LoadScene("Home");
    }
}
