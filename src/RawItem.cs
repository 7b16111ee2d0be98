/*
 * Fills one ingredient row: owned amount, name, icon, price trend and price, looked up by item id.
 * The buy button is hidden in Init and stays hidden in the shown code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RawItem : BaseGmManage
{
    private Text name;
    private Text num;
    private Text price;
    private Text trend;
    private ButtonExtend btnBuy;

    private SaveDataPacket.MakeNeedItem item;

    string itemID;
    string itemName;
    Image icon;

    public override void Init()
    {
        base.Init();
        name = transform.Find("name").GetComponent<Text>();
        num = transform.Find("num").GetComponent<Text>();
        price = transform.Find("price").GetComponent<Text>();
        trend = transform.Find("trend").GetComponent<Text>();
        btnBuy = transform.Find("Button").GetComponent<ButtonExtend>();
        icon = transform.Find("icon").GetComponent<Image>();
        btnBuy.gameObject.SetActive(false);
    }

    public void InitMakeNeed(string makeneed, Company com)
    {
        PlayerInfo play = GetObject<PlayerInfo>();
        // The cast to int drops any fraction of the owned amount.
        this.num.text = string.Empty + (int)play.packet.getNum(makeneed);
        itemID = makeneed;
        MudTool.XmlData mItem = new MudTool.XmlData("Item");

        name.text = mItem[makeneed]["name"];
        itemName = name.text;
        icon.gameObject.SetActive(true);
        icon.sprite = GameCenter.Single.LoadIcon(mItem[makeneed]["icon"]);
        // Positive spread is red with a plus sign, negative green, and zero black: 3.6 shows "+4",
        // and -2.2 shows "-2" because F0 keeps the minus sign.
        float spread = play.GetItemSpread(itemID);
        trend.text = spread.ToString("F0");
        if (spread > 0)
        {
            trend.color = ConfigColor.red;
            trend.text = "+" + spread.ToString("F0");
        }
        else if (spread < 0)
        {
            trend.color = ConfigColor.greenColor;
        }
        else
        {
            trend.color = ConfigColor.Black;
        }

        // When the item's buy price is not -1, the company-specific buy price is shown; otherwise
        // the sell price is shown.
        if (play.GetItemBuyPrice(makeneed) != -1)
        {
            price.text = (play.GetItemBuyPrice(makeneed, com.typeid)).ToString("F0");
        }
        else
        {
            price.text = (play.GetItemSellPrice(makeneed)).ToString("F0");
        }
    }
}
