// Starts the game from the Init scene as the example does, each run in its own persistent data
// folder, and drives it through the console's own calls.
using System;
using System.IO;
using System.Reflection;
using EngineHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Run.Cleanup]

public class Run
{
    /// <summary>Removes the run folders when a test ends.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class Cleanup : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void After(MethodInfo methodUnderTest)
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }
    }

    private static readonly string Root = Path.Combine(Path.GetTempPath(), "gametests", Environment.ProcessId.ToString());

    public const string Start = "GameCenter/StartScene(Clone)/";
    public const string Home = "GameCenter/HomeFrame(Clone)/";
    public const string Hint = "GameCenter/HintPanel(Clone)/BG/";
    public readonly string Dir;

    public Run(string dir = null)
    {
        Dir = dir ?? Path.Combine(Root, Guid.NewGuid().ToString("N"));
        Player.Reset(Dir);
        MudTool.Unit.loginData = null;
        Scenes.Register();
        SceneManager.LoadScene("Init");
        Player.Wait(4);
    }

    /// <summary>A new game with no save, its goal tip closed: the guide points at the company.</summary>
    public static Run NewGame()
    {
        Run run = new Run();
        run.Click(Start + "btnStart");
        run.Wait(0.5f);
        run.Answer("确定");
        return run;
    }

    /// <summary>A new game with the tutorial walked through, back on the company list; the clock runs.</summary>
    public static Run Guided()
    {
        Run run = NewGame();
        run.Click(Company);
        run.Wait(0.5f);
        run.Answer("确定");
        run.Click(Page + "Buy/head/batchBuy");
        run.Wait(0.5f);
        run.Click(Info + "BuyRawPanel/Scroll View/Viewport/Content/BuyRawItem(Clone)/add1");
        run.Click(Info + "BuyRawPanel/btnbuy");
        run.Wait(0.5f);
        run.Click(Info + "Bottom/Back");
        return run;
    }

    /// <summary>A guided game saved after a day, the save changed as given, then continued.</summary>
    public static Run Continued(Action<SaveDataPacket.PlayerData> change)
    {
        Run old = Guided();
        old.Days(1);
        string file = Path.Combine(old.Dir, "SaveFile.sav");
        SaveDataPacket.PlayerData data = MudTool.ProtobufSerializer.DeSerialize(SaveDataPacket.PlayerData.Parser, File.ReadAllText(file).Trim());
        change(data);
        File.WriteAllText(file, MudTool.ProtobufSerializer.Serialize(data));
        Run run = new Run(old.Dir);
        run.Click(Start + "btnContinue");
        run.Wait(0.5f);
        return run;
    }

    public const string Company = "GameCenter/CommpanyList(Clone)/Scroll View/Viewport/Content/ComItem(Clone)/Button";
    public const string Info = "GameCenter/IndustryInfo(Clone)#2/";
    public const string Page = Info + "Scroll View/Viewport/Content/";

    /// <summary>On the company page, taps 任命经理, then the popup's row.</summary>
    public void Appoint(string row)
    {
        Click(Page + "manager/Button");
        Wait(0.3f);
        Click(Info + "SetManagersPanel/Scroll View/Viewport/Content/" + row);
        Wait(0.3f);
    }

    /// <summary>Lets game days pass, closing the notices that pop up on the way.</summary>
    public void Days(int n)
    {
        System.DateTime end = Play.GameTime().AddDays(n);
        while (Play.GameTime() < end)
        {
            Wait(1);
            while (HintText != null && Player.Find(Hint + "Buttons/Button(Clone)").transform.GetChild(0).GetComponent<Text>().text == "了解")
            {
                Answer("了解");
            }
        }
    }

    public PlayerInfo Play
    {
        get { return ObjectManage.GM.GetObject<PlayerInfo>(); }
    }

    public string Do(string line)
    {
        string said = Player.Execute(line);
        Assert.Empty(Player.Exceptions);
        return said;
    }

    public void Click(string path)
    {
        Assert.Equal("", Do("click " + path));
    }

    public void Wait(float seconds)
    {
        Do("wait " + seconds);
    }

    public string Text(string path)
    {
        return Player.Find(path).GetComponent<Text>().text;
    }

    public static bool Shown(string path)
    {
        GameObject node = Player.Find(path);
        for (Transform t = node == null ? null : node.transform; t != null; t = t.parent)
        {
            if (!t.gameObject.activeSelf)
            {
                return false;
            }
        }
        return node != null;
    }

    /// <summary>The text of the prompt on top, or null when none is shown.</summary>
    public string HintText
    {
        get { return Shown(Hint + "contect") ? Text(Hint + "contect") : null; }
    }

    /// <summary>Taps the button of the shown prompt that carries this caption.</summary>
    public void Answer(string caption)
    {
        Wait(0.3f);
        Transform buttons = Player.Find(Hint + "Buttons").transform;
        for (int i = 0; i < buttons.childCount; i++)
        {
            Transform b = buttons.GetChild(i);
            if (b.gameObject.activeSelf && b.GetChild(0).GetComponent<Text>().text == caption)
            {
                Click(PathOf(b));
                Wait(0.5f);
                return;
            }
        }
        Assert.Fail("no button " + caption + " on the prompt " + HintText);
    }

    /// <summary>The console path of a node: names from the root, with #N among namesakes.</summary>
    public static string PathOf(Transform t)
    {
        string seg = t.name;
        Transform parent = t.parent;
        if (parent != null)
        {
            int n = 0;
            for (int i = 0; i < parent.childCount && parent.GetChild(i) != t; i++)
            {
                if (parent.GetChild(i).name == t.name)
                {
                    n++;
                }
            }
            if (n > 0)
            {
                seg += "#" + (n + 1);
            }
            return PathOf(parent) + "/" + seg;
        }
        return seg;
    }
}
