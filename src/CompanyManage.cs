using System.Collections.Generic;
using MellaZo;
using SaveDataPacket;
using UnityEngine.Events;

/// <summary>
/// Owns the player's companies; lookups match on typeid, so each type is treated as unique.
/// </summary>
public class CompanyManage {
    public List<Company> productLine;
    PlayerInfo play;
    public CompanyManage(PlayerInfo player,Google.Protobuf.Collections.RepeatedField<CompanyData> data) {
        play = player;
        productLine = new List<Company>();
        for (int i = 0; i < data.Count; i++) {
            var ind = new Company(data[i],play);
            productLine.Add(ind);
        }
    }
    public CompanyManage(PlayerInfo player) {
        play = player;
        productLine = new List<Company>();
    }
    public List<CompanyData> Save() {
        var list = new List<CompanyData>();
        for (int i = 0; i < productLine.Count; i++) {
            CompanyData data = productLine[i].Save();

            list.Add(data);
        }
        return list;
    }
    public void AddIndustry(Company ind) {
        productLine.Add(ind);
    }
    public bool isHaveTypeCom(string typeid) {
        for (int i = 0; i < productLine.Count; i++) {
            if (productLine[i].typeid == typeid) return true;
        }
        return false;
    }
    public void AccountsAllIndustry() {
        for (int i = 0; i < productLine.Count; i++) {
            // Settlement runs before the staff check, and any staff beyond GetCanStaffs are then
            // let go.
            productLine[i].AettleAccounts();
            var hav = productLine[i].GetAllStaff();
            var can = productLine[i].GetCanStaffs();
            if (hav > can) {
                productLine[i].SetStaffLeave(hav, can);
            }
        }
    }
    public double GetAllMinMoney() {
        double num = 0;
        for (int i = 0; i < productLine.Count; i++) {
            num += productLine[i].money;
        }
        return num;
    }
    /// <summary>
    /// Returns null when the type is not owned, and callers such as SetBuildCom and AddUpdata
    /// dereference the result directly.
    /// </summary>
    public Company GetComById(string id) {
        for (int i = 0; i < productLine.Count; i++) {
            if (productLine[i].typeid == id) return productLine[i];
        }
        return null;
    }


}
