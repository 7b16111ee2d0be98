/*
 * One row in the stock list. Init caches the five labels and the row's button. InitView writes the
 * name, the price to two decimals, the change as a percentage, the holding through ToUnitString
 * and the holding price. All five labels turn red when the change is a rise, green when it is a
 * fall and black when it is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using MudTool;

public class StockListItem : BaseGmManage {
    Text labname, labmoney, labup, labhave, labget = null;
    public ButtonExtend btnClick;
    public override void Init() {
        base.Init();
        labname = transform.Find("name").GetComponent<Text>();
        labmoney = transform.Find("money").GetComponent<Text>();
        labup = transform.Find("up").GetComponent<Text>();
        labhave = transform.Find("have").GetComponent<Text>();
        labget = transform.Find("get").GetComponent<Text>();
        btnClick = transform.GetComponent<ButtonExtend>();
    }
    public void InitView(string name, float money, float up, long have, float get) {
        labname.text = name;
        labmoney.text = money.ToString("F2");
        // up is a fraction, so 0.0345 is shown as "3.5%".
        labup.text = (up*100).ToString("F1")+"%";
        if (up > 0) {
            labup.color = ConfigColor.red;
            labname.color = ConfigColor.red;
            labmoney.color = ConfigColor.red;
            labhave.color = ConfigColor.red;
            labget.color = ConfigColor.red;
        } else if (up < 0) {
            labup.color = ConfigColor.greenColor;
            labname.color = ConfigColor.greenColor;
            labmoney.color = ConfigColor.greenColor;
            labhave.color = ConfigColor.greenColor;
            labget.color = ConfigColor.greenColor;
        } else if (up == 0) {
            labup.color = ConfigColor.Black;
            labname.color = ConfigColor.Black;
            labmoney.color = ConfigColor.Black;
            labhave.color = ConfigColor.Black;
            labget.color = ConfigColor.Black;
        }
        labhave.text = have.ToUnitString();
        labget.text = get.ToString("F2");
    }
}
