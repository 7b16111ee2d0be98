/*
 * Drives the start menu. Init finds its child widgets, shows the version with the stored account
 * id, and wires the Continue and Start buttons. Continue reads the first line of SaveFile.sav into
 * GameCenter.loadSave. Start first confirms an overwrite when a save exists, then either starts a
 * new game at once or, when isPlay is false, plays an intro in which btnNext steps through five
 * transforms. The menu destroys itself once GameCenter takes over.
 */
using DG.Tweening;
using MiniJSON;
using MudTool;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartScene : BaseGmManage
{
    public ButtonExtend btnstart;
    public Transform HuanQiuRiBao;
    public Transform GuoMingRiBao;
    public Transform JinJiXunRiBao;
    public Transform KaoLaRiBao;
    public Transform TongZhiDan;
    public ButtonExtend btnNext;
    public ButtonExtend btnContinue;

    /// <summary>
    /// When true, Start skips the intro and calls GameCenter.StartGame directly.
    /// </summary>
    public bool isPlay = true;

    public override void Init()
    {
        string id = string.Empty;
        if (PlayerPrefs.HasKey("id"))
        {
            id = PlayerPrefs.GetString("id");
        }
        transform.Find("vision").GetComponent<Text>().text = "当前版本:" + Unit.vision + "_" + id;
        btnstart = transform.Find("btnStart").GetComponent<ButtonExtend>();
        btnContinue = transform.Find("btnContinue").GetComponent<ButtonExtend>();
        // These listeners are added before the intro transforms and HintPanel are set up below,
        // which works because they run only on a later click.
        btnContinue.onClick_AddListener(delegate
        {
            if (RWLocalFile.IsHaveFile(GlobalData.SavePath() + "/SaveFile.sav"))
            {
                Stream stream = RWLocalFile.ReadFile(GlobalData.SavePath() + "/SaveFile.sav");
                StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
                string str = streamReader.ReadLine();
                streamReader.Close();
                stream.Close();
                GameCenter.Single.loadSave(str);
                // The menu is destroyed right after loadSave returns, whether loading succeeded or
                // loadSave fell back to its restore prompt.
                Destroy(gameObject);
            }
            else
            {
                ObjectManage.GM
                    .GetObject<HintPanel>()
                    .ShowHint("提示", "没有读取到存档", new string[] { "确定" }, delegate
                    {
                        ObjectManage.GM.GetObject<HintPanel>().HideView();
                    });
            }
        });
        btnstart.onClick_AddListener(delegate
        {
            if (RWLocalFile.IsHaveFile(GlobalData.SavePath() + "/SaveFile.sav"))
            {
                ObjectManage.GM.GetObject<HintPanel>()
                    .ShowHint("提示", "当前已有存档，是否覆盖重新开始!!!\n(将丢失所有游戏进度)", new string[] { "确定", "取消" },
                    delegate
                    {
                        if (isPlay)
                        {
                            GameCenter.Single.StartGame();
                            Destroy(gameObject);
                        }
                        else
                        {
                            StartAintomar();
                            HuanQiuRiBao.parent.gameObject.SetActive(true);
                        }
                        ObjectManage.GM.GetObject<HintPanel>().HideView();
                    }, delegate
                    {
                        ObjectManage.GM.GetObject<HintPanel>().HideView();
                    });
            }
            else
            {
                // Destroys only the ButtonExtend component, not the button's GameObject.
                Destroy(btnstart);
                if (isPlay)
                {
                    GameCenter.Single.StartGame();
                    Destroy(gameObject);
                }
                else
                {
                    StartAintomar();
                    HuanQiuRiBao.parent.gameObject.SetActive(true);
                }
            }

        });

        btnNext = transform.Find("StartAnimation").GetComponent<ButtonExtend>();
        // The intro overlay ignores clicks until StartAintomar enables raycasts.
        btnNext.image.raycastTarget = false;
        HuanQiuRiBao = transform.Find("StartAnimation/HuanQiuRiBao");
        GuoMingRiBao = transform.Find("StartAnimation/GuoMingRiBao");
        JinJiXunRiBao = transform.Find("StartAnimation/JinJiXunRiBao");
        KaoLaRiBao = transform.Find("StartAnimation/KaoLaRiBao");
        TongZhiDan = transform.Find("StartAnimation/TongZhiDan");

        // Created under the parent rather than under this object, so the hint panel stays when the
        // menu destroys itself.
        LoadResource.LoadResourceByPath<HintPanel>("Prefab/UI/Popup", transform.parent.gameObject);
    }

    /// <summary>
    /// Clears btnNext's listeners first, so clicks during the 0.6-second tween do nothing. The
    /// transform slides to local (20, 0, 0) while scaling from 2 down to 1, and OnClick runs when
    /// the scale tween completes.
    /// </summary>
    public void SetDoTween(Transform tran, UnityAction OnClick)
    {
        btnNext.onClick_RemoveAllListener();
        tran.DOLocalMove(Vector3.zero + new Vector3(20, 0, 0), 0.6f);
        tran.localScale = Vector3.one * 2;
        tran.DOScale(Vector3.one, 0.6f).OnComplete(delegate
       {
           OnClick.Invoke();
       });
    }

    /// <summary>
    /// Each step's completion callback adds exactly one btnNext listener, and the next SetDoTween
    /// removes it, so one click advances one step: HuanQiuRiBao, GuoMingRiBao, JinJiXunRiBao,
    /// KaoLaRiBao, then TongZhiDan.
    /// </summary>
    public void StartAintomar()
    {
        btnNext.image.raycastTarget = true;
        SetDoTween(HuanQiuRiBao, delegate
       {
           btnNext.onClick_AddListener(delegate
          {
              SetDoTween(GuoMingRiBao, delegate
            {
                btnNext.onClick_AddListener(delegate
                {
                    SetDoTween(JinJiXunRiBao, delegate
                     {
                         btnNext.onClick_AddListener(delegate
                         {
                             SetDoTween(KaoLaRiBao, delegate
                               {
                                   btnNext.onClick_AddListener(delegate
                                  {
                                      SetDoTween(TongZhiDan, delegate
                                       {
                                           btnNext.onClick_AddListener(delegate
                                          {
                                              // After the last transform, a click clears the
                                              // listeners and fills TongZhiDan's Name image over
                                              // one second. Only after that fill completes does a
                                              // further click start the game and destroy the menu.
                                              Image Outline = TongZhiDan.Find("Name").GetComponent<Image>();
                                              btnNext.onClick_RemoveAllListener();
                                              Outline.DOFillAmount(1, 1).OnComplete(delegate
                                          {
                                              btnNext.onClick_AddListener(delegate
                                              {
                                                  GameCenter.Single.StartGame();
                                                  Destroy(gameObject);
                                              });
                                          });
                                          });
                                       });
                                  });
                               });
                         });
                     });
                });
            });
          });
       });
    }
}
