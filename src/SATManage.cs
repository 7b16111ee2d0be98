/*
 * Tracks technology levels and running upgrades, both keyed by tech id. Every id in the Tech
 * XmlData table starts at level 0, and saved levels take their place where present. AddUpdata
 * charges the owning company and records an upgrade. RefreshTime finishes an upgrade once its days
 * have passed, which raises the tech's level. products maps each company type to product ids: it
 * is seeded from the Company table, and JudgeOpen extends it with products unlocked by levelled
 * techs whose effect is "4". GetAdditionByType sums per-level bonuses of techs that apply to a
 * product.
 */
using System.Collections.Generic;
using MellaZo;
using SaveDataPacket;
using UnityEngine.Events;
using System.Linq;

public class SATManage {
    /// <summary>
    /// One level record per tech id.
    /// </summary>
    Dictionary<string, ScienceATechnoloyData> SATDByID;
    /// <summary>
    /// At most one running upgrade per tech id; Dictionary.Add would throw on a second one.
    /// </summary>
    Dictionary<string, UpdateSATDate> update;
    PlayerInfo play;
    /// <summary>
    /// Tech table read by GetAdditionByType, loaded last in both constructors.
    /// </summary>
    XmlData data;
    public Dictionary<string, List<string>> products;
    /// <summary>
    /// products must be filled before JudgeOpen, which appends to products[type]. Saved levels go
    /// in before InitByConfig, so that it only fills ids the save lacks.
    /// </summary>
    public SATManage(PlayerInfo player, SATData data) {
        SATDByID = new Dictionary<string, ScienceATechnoloyData>();
        update = new Dictionary<string, UpdateSATDate>();
        play = player;
        var xml = new XmlData("Company");
        products = new Dictionary<string, List<string>>();
        foreach (var item in xml.data) {
            products.Add(item.Key, new List<string>());
            // A "product" value such as "a;b" becomes two entries in that type's list.
            var strs = item.Value["product"].Split(';');
            for (int i = 0; i < strs.Length; i++) {
                products[item.Key].Add(strs[i]);
            }
        }
        for (int i = 0; i < data.Data.Count; i++) {
            SATDByID.Add(data.Data[i].Id, data.Data[i]);
        }
        InitByConfig();
        if (data.Update != null) {
            for (int i = 0; i < data.Update.Count; i++) {
                update.Add(data.Update[i].Id, data.Update[i]);
            }
        }
        JudgeOpen();
        this.data = new XmlData("Tech");
    }
    public SATManage(PlayerInfo player) {
        SATDByID = new Dictionary<string, ScienceATechnoloyData>();
        update = new Dictionary<string, UpdateSATDate>();
        play = player;
        var xml = new XmlData("Company");
        products = new Dictionary<string, List<string>>();
        foreach (var item in xml.data) {
            products.Add(item.Key, new List<string>());
            var strs = item.Value["product"].Split(';');
            for (int i = 0; i < strs.Length; i++) {
                products[item.Key].Add(strs[i]);
            }
        }
        InitByConfig();
        this.data = new XmlData("Tech");
    }
    public SATData Save() {
        var data = new SATData();
        data.Data.AddRange(SATDByID.Values.ToList());
        data.Update.AddRange(update.Values.ToList());
        return data;
    }

    /// <summary>
    /// Adds each missing tech id at level 0 and leaves existing records untouched.
    /// </summary>
    public void InitByConfig() {
        var xml = new XmlData("Tech");

        foreach (var item in xml.data) {
            if (SATDByID.ContainsKey(item.Key)) continue;
            ScienceATechnoloyData data = new ScienceATechnoloyData();
            data.Lv = 0;
            data.Id = item.Key;
            SATDByID.Add(data.Id, data);
        }
    }

    public ScienceATechnoloyData[] GetAllSATData() {

        ScienceATechnoloyData[] data = new ScienceATechnoloyData[SATDByID.Count];
        SATDByID.Values.CopyTo(data, 0);

        return data;
    }

    /// <summary>
    /// Funds are checked before the upgrade check, so a company short of money sees the hint even
    /// when this tech is already upgrading. Returns true only after charging the cost and recording
    /// the start time and duration in days.
    /// </summary>
    public bool AddUpdata(string id, System.DateTime start, int time) {

        XmlData record = new XmlData("Tech");

        var money = record[id]["cost"].StringToInt();
        var type = record[id]["company"];
        Company com = play.companyManage.GetComById(type);
        if (money > com.GetAllMoney()) {
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示","公司资金不足，无法升级或开启",new string[] { "确定" }, new UnityAction[] { delegate {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
                }});
            return false;
        }
        if (update.ContainsKey(id)) return false;

        com.UseMoney(money);


        update.Add(id, new UpdateSATDate() {
            Id = id,
            StratTime = start.SaveTimeParse(),
            Time = time
        });

        return true;



    }
    /// <summary>
    /// Copies the values out first, because UpdataByID removes entries, and changing a Dictionary
    /// while enumerating it throws. An upgrade is done when start + (Time − 1) days ≤ now; for
    /// example, a start on day 1 with Time 3 completes on day 3.
    /// </summary>
    public void RefreshTime(System.DateTime now) {
        var vals = new UpdateSATDate[update.Count];
        update.Values.CopyTo(vals, 0);

        for (int i = 0; i < vals.Length; i++) {
            var start = vals[i].StratTime.ToDateTime();
            if (start.AddDays((vals[i].Time - 1)) <= now) {
                UpdataByID(vals[i].Id);
            }
        }
    }
    /// <summary>
    /// Running JudgeOpen again right after the level rises makes newly unlocked products appear at
    /// once.
    /// </summary>
    public void UpdataByID(string id) {
        update.Remove(id);
        SATDByID[id].Lv++;
        JudgeOpen();

    }

    /// <summary>
    /// Returns null when the tech is not upgrading.
    /// </summary>
    public UpdateSATDate GetUpdateSATDate(string id) {
        if (update.ContainsKey(id)) {
            return update[id];
        }
        else {
            return null;
        }
    }

    public ScienceATechnoloyData GetDataById(string id) {
        return SATDByID[id];
    }

    /// <summary>
    /// 通过加成产品ID获取该产品的类型和指定类型加成
    /// </summary>
    /// <param name="id">加成的产品</param>
    /// <param name="type">加成的种类</param>
    /// <param name="comtype">限定的公司类型，为空时不限</param>
    public float GetAdditionByType(string id, string type, string comtype = null) {
        // Skips techs at level 0, techs outside comtype, effects other than type, and value "-1".
        // Each tech that lists the product adds value × level; for example, value 0.05 at level 3
        // adds 0.15.
        var lvs = SATDByID.Values.GetEnumerator();
        float addition = 0;
        for (int i = 0; i < SATDByID.Count; i++) {
            lvs.MoveNext();
            if (lvs.Current.Lv <= 0) continue;
            if (comtype != null && data[lvs.Current.Id]["company"] != comtype) continue;
            if (data[lvs.Current.Id]["effect"] == type) {
                if (data[lvs.Current.Id]["value"] == "-1") continue;
                if (StringContainsString(data[lvs.Current.Id]["product"], id)) {
                    addition += data[lvs.Current.Id]["value"].StringToFloat() * lvs.Current.Lv;
                }
            }
        }
        lvs.Dispose();
        return addition;
    }

    /// <summary>
    /// 判断科技和管理是否开启
    /// </summary>
    public void JudgeOpen() {

        // Adds a product only once per type; products[type] must already exist, so the tech's
        // company must appear in the Company table.
        var lvs = SATDByID.Values.GetEnumerator();
        var xml = new XmlData("Tech");
        for (int i = 0; i < SATDByID.Count; i++) {
            lvs.MoveNext();
            if (xml[lvs.Current.Id]["effect"] == "4" && lvs.Current.Lv > 0) {
                var type = xml[lvs.Current.Id]["company"];
                var pro = xml[lvs.Current.Id]["product"];
                if (!ListIsHave(products[type], pro)) {
                    products[type].Add(pro);
                }
            }
        }
        lvs.Dispose();
    }

    public bool ListIsHave(List<string> list, string str) {
        for (int i = 0; i < list.Count; i++) {
            if (list[i].Equals(str)) {
                return true;
            }
        }
        return false;

    }
    /// <summary>
    /// Matches whole ';'-separated segments, so target "1" does not match content "11;12".
    /// </summary>
    public bool StringContainsString(string content,string target) {
        var strs = content.Split(';');
        for (int i = 0; i < strs.Length; i++) {
            if (strs[i] == target) return true;
        }
        return false;
    }
}
