/*
 * Keeps the player's message log and shows the newest entry in the home frame's header. addMessage
 * stores an entry stamped with game time and queues a header refresh on TickManage's queue. When
 * addMessage is given a config id, it also opens a hint popup whose title, icon and text come from
 * the Msg XmlData table. Auction, house and horse popups are each gated by a flag in play.setting.
 * MessageToString formats an entry as time, a bracketed category tag and the content.
 */
using System.Text.RegularExpressions;
using SaveDataPacket;
using MellaZo;
using UnityEngine;
using Google.Protobuf.Collections;
using UnityEngine.Events;

public class MessageManage {

    public RepeatedField<MessageData> message;
    public XmlData messageConfig;

    PlayerInfo play;

    public MessageManage(PlayerInfo play) {
        this.play = play;
        messageConfig = new XmlData("Msg");
        message = new RepeatedField<MessageData>();
    }
    /// <summary>
    /// A null saved list becomes an empty one. The header refresh is only queued here, so it reads
    /// the list when the queue runs it.
    /// </summary>
    public MessageManage(RepeatedField<MessageData> data, PlayerInfo play) {
        if (data == null) {
            message = new RepeatedField<MessageData>();
        }
        else {
            message = data;
        }
        RefreshMessageShow();
        this.play = play;
        messageConfig = new XmlData("Msg");
    }
    /// <summary>
    /// An id of "7" skips storing the entry but can still show the popup. Each call adds at most
    /// one entry and then drops the oldest once there are more than 30, so the log stays at 30.
    /// When parma is given, the unescaped desc text is used as a format string; the icon number is
    /// taken minus one.
    /// </summary>
    public void addMessage(string str, MessageType type, string id = "", UnityAction OnClick = null, params string[] parma) {
        var messageData = new MessageData() {
            Type = type,
            Content = str,
            Time = play.GameTime().toSaveTime()
        };
        if (id != "7") message.Add(messageData);

        RefreshMessageShow();
        if (message.Count > 30) {
            message.RemoveAt(0);
        }
        if (id != string.Empty) {
            if (type == MessageType.Auction && !play.setting.AuctionAttion) return;
            if (type == MessageType.House && !play.setting.BuildAttention) return;
            if (type == MessageType.Horse && !play.setting.HouseAttention) return;
            ObjectManage.GM.GetObject<HintPanel>().ShowHint(messageConfig[id]["title"], messageConfig[id]["icon"].StringToInt()-1, parma.Length==0?messageConfig[id]["desc"]:string.Format(GetMessageBuyID(id),parma), new string[] { "了解" }, new UnityAction[] { delegate {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
                if (OnClick != null) OnClick();
            } });
        }
    }
    /// <summary>
    /// Regex.Unescape turns escape sequences written in the config text, such as \n, into real
    /// characters.
    /// </summary>
    public string GetMessageBuyID(string id) {
        return Regex.Unescape(messageConfig[id]["desc"]);
    }
    public void RefreshMessageShow() {
        TickManage.queueAction.Enqueue(()=> {
            if (message.Count == 0) return;
            GameCenter.Single.homeFrame.SetHeadMessage(MessageToString(message[message.Count-1]));
        });
    }
    /// <summary>
    /// Types that have no case here get an empty tag, so only time and content show.
    /// </summary>
    public static string MessageToString(MessageData data) {
        string type = string.Empty;
        switch (data.Type) {
            case MessageType.Horse:
                type = "[赛马]";
                break;
            case MessageType.House:
                type = "[房产]";
                break;
            case MessageType.Stock:
                type = "[股市]";
                break;
            case MessageType.Manager:
                type = "[人事]";
                break;
            case MessageType.Auction:
                type = "[拍卖]";
                break;
            case MessageType.Hospital:
                type = "[医院]";
                break;
            case MessageType.Commpany:
                type = "[公司]";
                break;
            case MessageType.System:
                type = "[系统]";
                break;
        }
        return data.Time.ToString(0)+":" + type + data.Content;
    }
}
