/*
 * Keeps the player's companies in a list, built from saved CompanyData or started empty, and turns
 * them back into CompanyData on Save. Lookups go by typeid, and GetComById returns the first match
 * or null. AccountsAllCompany settles each company in turn, then trims its staff to its capacity.
 */
using System.Collections.Generic;
using MellaZo;
using SaveDataPacket;
using UnityEngine.Events;

public class CompanyManage {
    public List<Company> companies;
    PlayerInfo play;
    public CompanyManage(PlayerInfo player,Google.Protobuf.Collections.RepeatedField<CompanyData> data) {
        play = player;
        companies = new List<Company>();
        for (int i = 0; i < data.Count; i++) {
            var company = new Company(data[i],play);
            companies.Add(company);
        }
    }
    public CompanyManage(PlayerInfo player) {
        play = player;
        companies = new List<Company>();
    }
    public List<CompanyData> Save() {
        var list = new List<CompanyData>();
        for (int i = 0; i < companies.Count; i++) {
            CompanyData data = companies[i].Save();

            list.Add(data);
        }
        return list;
    }
    public void AddCompany(Company company) {
        companies.Add(company);
    }
    /// <summary>
    /// True if any company's typeid matches; an empty list gives false.
    /// </summary>
    public bool isHaveTypeCom(string typeid) {
        for (int i = 0; i < companies.Count; i++) {
            if (companies[i].typeid == typeid) return true;
        }
        return false;
    }
    /// <summary>
    /// Each company is settled before its staff is compared with capacity. SetStaffLeave is called
    /// only when the staff count exceeds capacity.
    /// </summary>
    public void AccountsAllCompany() {
        for (int i = 0; i < companies.Count; i++) {
            companies[i].AettleAccounts();
            var hav = companies[i].GetAllStaff();
            var can = companies[i].GetCanStaffs();
            if (hav > can) {
                companies[i].SetStaffLeave(hav, can);
            }
        }
    }
    /// <summary>
    /// Adds up every company's money field as a double; with no companies the total is 0.
    /// </summary>
    public double GetAllCompanyMoney() {
        double num = 0;
        for (int i = 0; i < companies.Count; i++) {
            num += companies[i].money;
        }
        return num;
    }
    public Company GetComById(string id) {
        for (int i = 0; i < companies.Count; i++) {
            if (companies[i].typeid == id) return companies[i];
        }
        return null;
    }


}
