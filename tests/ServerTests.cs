/*
 * Runs the game against a local game server on port 8989 and stops it in a finally block, so a
 * failing step still frees the port. One test continues a guided save: an account id then appears
 * in PlayerPrefs, login data arrives, and the start screen shows that id after the version. The
 * other test sends charge, verify and monthly-card calls and checks that each answer comes back
 * unpaid or unclaimed. It then shows the clock still advancing a day while a charge request made
 * after the server stopped gets no answer.
 */
using System;
using System.Collections.Generic;
using MudTool;
using UnityEngine;
using Xunit;

public class ServerTests
{
    [Fact]
    public void AGameContinuedAfterTheGuideCreatesAnAccountShownOnTheStartScreenAndLogsIn()
    {
        GameServer.Server server = new GameServer.Server();
        server.Start(8989);
        try
        {
            Run old = Run.Guided();
            old.Days(1);
            // The guided run never logged in, so login data is still null here; only the continue
            // below fills it.
            Assert.Null(Unit.loginData);
            Run run = new Run(old.Dir);
            run.Click(Run.Start + "btnContinue");
            run.Wait(1);
            string id = PlayerPrefs.GetString("id");
            Assert.NotEqual("", id);
            Assert.Equal("", Unit.loginData["month_card"]);
            Assert.Equal(false, Unit.loginData["can_daily_charge"]);
            run = new Run(old.Dir);
            Assert.Equal("当前版本:" + Unit.vision + "_" + id, run.Text(Run.Start + "vision"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ChargeCallsReachTheServerAndComeBackUnpaidAndTheGameGoesOnWithoutIt()
    {
        GameServer.Server server = new GameServer.Server();
        server.Start(8989);
        Run run = Run.Guided();
        HttpManage http = ObjectManage.GM.GetObject<HttpManage>();
        Dictionary<string, object> request = null;
        Dictionary<string, object> verify = null;
        Dictionary<string, object> card = null;
        try
        {
            http.ChargeRequest(1, a => request = a);
            run.Wait(1);
            http.ChargeVerify("", "1", a => verify = a);
            http.GetMonthRaward("7", a => card = a);
            http.SendChargeGetReward("1", 10000);
            run.Wait(1);
        }
        finally
        {
            server.Stop();
        }
        Assert.Equal(false, request["paid"]);
        Assert.Equal(false, verify["paid"]);
        Assert.Equal(false, card["claimed"]);

        bool answered = false;
        http.ChargeRequest(2, a => answered = true);
        DateTime date = run.Play.GameTime();
        run.Days(1);
        Assert.False(answered);
        Assert.Equal(date.AddDays(1), run.Play.GameTime());
    }
}
