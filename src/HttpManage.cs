/*
 * Sends game-server requests as HTTP GETs and hands parsed replies to callbacks. Awake builds the
 * base address from the selected AddressEnum's Description and port, then registers the object.
 * Every request goes through SendMessage into the StartSend coroutine, which adds protocol fields,
 * serialises the dictionary to JSON, URL-escapes it and appends it to the address and command
 * path. The charge-related methods first check Unit.loginData; when it is null, they run SendLogin
 * and retry themselves from its callback.
 */
using LitJson;
using MiniJSON;
using MudTool;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

public class HttpManage : BaseGmManage
{

    public string port = "8989";

    /// <summary>
    /// The escaped JSON is appended directly after this path, trailing space included.
    /// </summary>
    public const string HttpCMD = "/gm_server/dataserver ";
    public AddressEnum ipAddress;
    private string httpAddress;

    /// <summary>
    /// Each member's Description text supplies the scheme and host that Awake joins with port.
    /// </summary>
    public enum AddressEnum
    {
        [Description("http://192.168.100.151")]
        local = 1,
        [Description("http://203.0.113.10")]
        OutSever = 2,
        [Description("http://127.0.0.1")]
        loopback = 3
    }

    public void Awake()
    {
        httpAddress = OtherTool.GetEnumDescription(ipAddress) + ":" + port;
        AddObject(this);
    }

    /// <summary>
    /// Without a stored "id", it asks the server to create an account from the channel id and the
    /// device identifier, stores the returned id, and calls SendLogin again, which now takes the
    /// Login branch. With an id, it logs in and keeps the reply in Unit.loginData.
    /// </summary>
    public void SendLogin(UnityAction action = null)
    {
        if (!PlayerPrefs.HasKey("id"))
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("params", Unit.channel_id + "$" + SystemInfo.deviceUniqueIdentifier);
            SendMessage("CreateAccount", data, delegate (Dictionary<string, object> callback)
            {
                if (callback != null)
                {
                    Debug.Log(callback["result"].ToString());
                    PlayerPrefs.SetString("id", callback["result"].ToString());
                    SendLogin(action);
                    try
                    {
                        // Any exception from deleting the backup save is ignored, so the fresh
                        // save below is still written.
                        RWLocalFile.DelectFile(GlobalData.SavePath() + "/SaveFile.bank");
                    }
                    catch { }
                    GetObject<PlayerInfo>().SaveData();
                }
            });
        }
        else
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("params", Unit.channel_id + "$" + PlayerPrefs.GetString("id"));
            SendMessage("Login", data, delegate (Dictionary<string, object> callback)
            {
                Dictionary<string, object> result = callback["result"] as Dictionary<string, object>;
                string monthCard = result["month_card"].ToString();
                if (monthCard != string.Empty)
                {
                    // A non-empty month_card arrives as a JSON string and is replaced in place by
                    // its parsed object.
                    result["month_card"] = Json.Deserialize(monthCard);
                }

                if (result.ContainsKey("can_daily_charge"))
                {

                    // Isfrist becomes true only when can_daily_charge is the boolean true; an
                    // absent key leaves Isfrist unchanged.
                    if (result["can_daily_charge"].Equals(true))
                    {
                        GetObject<PlayerInfo>().unLockManage.Isfrist = true;
                    }
                    else
                    {
                        GetObject<PlayerInfo>().unLockManage.Isfrist = false;
                    }
                }
                if (action != null)
                {
                    action.Invoke();
                }
                Unit.loginData = result;

            });
        }
    }

    #region 充值

    /// <summary>
    /// 充值请求
    /// </summary>
    public void ChargeRequest(int chargeID, UnityAction<Dictionary<string, object>> CallBack)
    {
        if (Unit.loginData != null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            // params is a $-joined string of channel id, stored account id, then the request's own
            // value; e.g. channel 3, id 42 and chargeID 5 give "3$42$5".
            data.Add("params", Unit.channel_id + "$" + PlayerPrefs.GetString("id") + "$" + chargeID);
            SendMessage("ChargeRequest", data, delegate (Dictionary<string, object> callback)
            {
                Dictionary<string, object> result = callback["result"] as Dictionary<string, object>;
                CallBack.Invoke(result);
            });
        }
        else
        {
            SendLogin(() =>
            {
                ChargeRequest(chargeID, CallBack);
            });
        }
    }

    /// <summary>
    /// 充值验证
    /// </summary>
    public void ChargeVerify(string orderID, string id, UnityAction<Dictionary<string, object>> CallBack)
    {
        if (Unit.loginData != null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("params", Unit.channel_id + "$" + PlayerPrefs.GetString("id") + "$" + id);
            SendMessage("ChargeVerify", data, delegate (Dictionary<string, object> callback)
            {
                Dictionary<string, object> result = callback["result"] as Dictionary<string, object>;
                if (CallBack != null && result != null)
                {
                    CallBack.Invoke(result);
                }
            });
        }
        else
        {
            SendLogin(() =>
            {
                ChargeVerify(orderID, id, CallBack);
            });
        }
    }

    /// <summary>
    /// 领取月卡
    /// </summary>
    public void GetMonthRaward(string id, UnityAction<Dictionary<string, object>> CallBack)
    {
        if (Unit.loginData != null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("params", Unit.channel_id + "$" + PlayerPrefs.GetString("id") + "$" + id);
            SendMessage("getCardReward", data, delegate (Dictionary<string, object> callback)
            {
                Dictionary<string, object> result = callback["result"] as Dictionary<string, object>;
                CallBack.Invoke(result);
            });
        }
        else
        {
            SendLogin(() =>
            {
                GetMonthRaward(id, CallBack);
            });
        }
    }

    /// <summary>
    /// 花费钻石复活
    /// </summary>
    public void SendReviveMessage(UnityAction<Dictionary<string, object>> CallBack)
    {
        // Reuses the ChargeRequest server method with the fixed id 11, and passes the callback the
        // whole reply rather than its result entry.
        int id = 11;
        if (Unit.loginData != null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("params", Unit.channel_id + "$" + PlayerPrefs.GetString("id") + "$" + id);
            SendMessage("ChargeRequest", data, delegate (Dictionary<string, object> callback)
            {
                Dictionary<string, object> result = callback["result"] as Dictionary<string, object>;
                CallBack.Invoke(callback);
            });
        }
        else
        {
            SendLogin(() =>
            {
                SendReviveMessage(CallBack);
            });
        }
    }

    /// <summary>
    /// 充值领取钻石
    /// </summary>
    public void SendChargeGetReward(string id, double num)
    {
        // Unlike the other charge methods, this sends without checking Unit.loginData and does
        // nothing with the reply.
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("params", Unit.channel_id + "$" + PlayerPrefs.GetString("id") + "$" + id + "$" + num);
        SendMessage("ChargeGetReward", data, delegate (Dictionary<string, object> callback)
        {
            Dictionary<string, object> result = callback["result"] as Dictionary<string, object>;
        });
    }
    #endregion


    public void SendMessage(string method, Dictionary<string, object> value, UnityAction<Dictionary<string, object>> CallBack = null)
    {
        StartCoroutine(StartSend(method, value, CallBack));
    }

    IEnumerator StartSend(string method, Dictionary<string, object> value, UnityAction<Dictionary<string, object>> CallBack = null)
    {
        // Dictionary.Add throws if these keys already exist, so each call needs a fresh
        // dictionary, as every caller here builds one.
        value.Add("gm_server", "1.0");
        value.Add("method", method);
        value.Add("id", 1);

        String content = Uri.EscapeDataString(JsonMapper.ToJson(value));

        // The using block disposes the WWW request when the coroutine leaves it.
        using (WWW www = new WWW(httpAddress + HttpCMD + content))
        {
            Debug.Log(www.url);
            yield return www;
            // The callback runs only when the request has no error, a callback was given, and the
            // parsed reply has no "error" key; otherwise nothing reaches the caller.
            if (www.error != null)
            {
            }
            else
            {
                Debug.Log(www.text);

                if (CallBack != null)
                {
                    Dictionary<string, object> result = Json.Deserialize(www.text) as Dictionary<string, object>;
                    if (result.ContainsKey("error"))
                    {
                    }
                    else
                    {
                        CallBack.Invoke(result);
                    }
                }
            }
        }
    }


    private void OnDestroy()
    {
        // Unregisters the instance that Awake added to the object registry.
        RemoveObject<HttpManage>(this);
    }
}
