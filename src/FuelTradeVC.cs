/*
 * Shows a fuel trade screen with a purchase tab and a sell tab that share one selected amount,
 * fuel_count. Start saves the tab sizes, fills the localized labels and sums tank capacity in
 * InitView, then refreshes the fuel info and buttons. A short coroutine then places the frame and
 * draws the wholesale price graph. The plus, minus and full handlers, also driven repeatedly by
 * FuelTradeLongClick, change fuel_count within cash, storage or holding limits and call
 * UpdateView, which recomputes the estimated fuel_price. Purchase and sell send the count to the
 * server, and ResponseFromServer changes the shared cash and fuel only on "trade_fuel_ok".
 */
using UnityEngine;
using Vectrosity;
using System.Collections;
using Etc.Classes.Lang;
using UnityEngine.UI;

public class FuelTradeVC : NetworkObject
{
    private GameObject parent_vc;
    private Lang lang_mgr;

    public RectTransform frame;

    public Text fuelTitle;
    public Text fuelCurrentWholesalePrice;
    public Text fuelOffPrice;
    public Text fuelPurchase;
    public Text fuelPurchaseMsg;
    public Text fuelTotalExpense;
    public Text fuelPurchaseBtn;
    public Text fuelSell;
    public Text fuelSellMsg;
    public Text fuelTotalIncome;
    public Text fuelSellBtn;
    public Image graphPanel;
    public Text totalFuel;
    public Text holdingCapacity;
    public Text fuelStorageCapacity;
    public Slider fuelCapacity;
    public Text fuelCapacityText;
    public Image fuelCapacityFill;
    public Text fuelAveragePrice;
    public Text currentWholesalePrice;

    public Button[] tab;
    public Sprite[] tabImage;
    public GameObject[] panel;

    // 구매 패널
    // 연료 수량 증감
    public Text fuelPurchaseCount;
    public Button fuelPurchaseMinus;
    public Button fuelPurchasePlus;
    public Button fuelPurchaseFull;
     //예상 가격
    public Text fuelPurchasePrice;
    //확인 버튼
    public Button fuelPurchaseButton;

    // 판매 패널
    //연료 수량 증감
    public Text fuelSellCount;
    public Button fuelSellMinus;
    public Button fuelSellPlus;
    public Button fuelSellFull;
    //예상 가격
    public Text fuelSellPrice;
    //확인 버튼
    public Button fuelSellButton;

    private enum REQUEST { BUY_FUEL, SELL_FUEL };

    /// <summary>
    /// FuelPriceHistory must hold at least this many entries, because GraphUpdate reads each of
    /// them.
    /// </summary>
    private int GraphDataNum = 60;      // 임시 60일 누적 (axis 추가하면 실제 값은 -1 된 59개 표출)
    /// <summary>
    /// Sum of fuel_tank over every airport; the storage limit used throughout is 40 times this.
    /// </summary>
    private int total_oil_storage = 0;

    private string text_month;
    /// <summary>
    /// Amount selected on the current tab; it is reset on a tab switch and after a successful
    /// trade.
    /// </summary>
    private long fuel_count;
    /// <summary>
    /// Estimate last computed by UpdateView; ResponseFromServer charges or credits this stored
    /// value rather than recomputing it.
    /// </summary>
    private long fuel_price;

    /// <summary>
    /// 0 is the purchase tab; any other value shows the sell tab.
    /// </summary>
    private int now_tab = 0;

    // 인게임 화폐 구매 할인 -25%
    const float discountRate = 0.75f;

    private RectTransform rt_tab_purchase;
    private RectTransform rt_tab_sell;

    /// <summary>
    /// Taken from the purchase and sell tabs in Start, so the layout must open with the purchase
    /// tab at its active size.
    /// </summary>
    private Vector2 on_tab_size;
    private Vector2 off_tab_size;

    /// <summary>
    /// Only the latest request is remembered, and the next response is read as that kind.
    /// </summary>
    REQUEST request_idx;

    public void SetParentVC(GameObject parent_vc) { this.parent_vc = parent_vc; }

    // Use this for initialization
    void Start()
    {
        // FuelInfoUpdate calls SelectTab(now_tab), which returns at once when the index equals
        // now_tab, so fuel_count is kept and no sound plays.
        now_tab = 0;

        rt_tab_purchase = tab[0].GetComponent<RectTransform>();
        rt_tab_sell = tab[1].GetComponent<RectTransform>();

        on_tab_size = rt_tab_purchase.rect.size;
        off_tab_size = rt_tab_sell.rect.size;

        // Must run before FuelInfoUpdate, which reads lang_mgr and total_oil_storage.
        InitView();

        // 유류 정보 갱신 및 화폐 현황 갱신
        FuelInfoUpdate();

        UpdateView();

        StartCoroutine(DelayInit());
    }

    IEnumerator DelayInit()
    {
        // Waits 0.01 s so that the frame placement and graph drawing run after Start has finished.
        yield return new WaitForSeconds(0.01f);

        frame.anchoredPosition = new Vector2(0, -26.0f);

        GraphUpdate();
    }

    public void InitView()
    {
        // With ij null, lang_mgr stays null and total_oil_storage stays 0.
        if (ij == null)
            return;

        lang_mgr = new Lang("language", "fuel_trade_" + ij.Language);

        // 제목
        fuelTitle.text = lang_mgr.getString("title");

        // 현재 도매가
        fuelCurrentWholesalePrice.text = lang_mgr.getString("currentwholesaleprice") + " : ";

        // Off Price (?)
        fuelOffPrice.text = lang_mgr.getString("offprice");

        // 구매
        fuelPurchase.text = lang_mgr.getString("purchase");
        fuelPurchaseMsg.text = lang_mgr.getString("purchasemsg");
        fuelTotalExpense.text = lang_mgr.getString("totalexpense");
        fuelPurchaseBtn.text = lang_mgr.getString("purchase");

        // 판매
        fuelSell.text = lang_mgr.getString("sell");
        fuelSellMsg.text = lang_mgr.getString("sellmsg");
        fuelTotalIncome.text = lang_mgr.getString("totalincome");
        fuelSellBtn.text = lang_mgr.getString("sell");

        // 총 연료량
        total_oil_storage = 0;
        for (int i = 0; i < Global.CITY_NUM; i++)
        {  
            for (int j = 0; j < Global.AIRPORT_NUM; j++)
            {
                total_oil_storage += ij.UserAirport[i,j].fuel_tank;
            }
        }
    }

    // 유류 도매가 그래프
    public void GraphUpdate()
    {
        for (int i = 0; i < GraphDataNum; i++)
        {
            // Reverses the history into graph row 0, so FuelPriceHistory[0], the price used as
            // current elsewhere, becomes the last point; values are scaled by 1000 and truncated,
            // so 1.2345 becomes 1234.
            ij.GraphData[0, GraphDataNum - 1 - i] = (long)(ij.FuelPriceHistory[i] * 1000);
        }

        // Counts the leading zero entries; with 10 of them, index ends at 50, and with all zeros
        // it ends at 0.
        int index = GraphDataNum;
        for (int i = 0; i < GraphDataNum; i++)
        {
            if (ij.GraphData[0, i] == 0)
                index--;
            else
                break;
        }

        // Shifts rows 0 to 3 left by GraphDataNum - index, which is 10 in that example, so the
        // real points start at column 0; GraphData needs at least four rows.
        for (int i = 0; i < index; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                ij.GraphData[j, i] = ij.GraphData[j, i + GraphDataNum - index];
            }
        }

        // Draws one line of index points with a grid gap of 6 and no axis labels.
        AddGraph(0, 1, ij.Yellow, 2.0f, new Color(1, 1, 1), 1.0f, index, 6, string.Empty, string.Empty, 0);
    }

    public void FuelInfoUpdate()
    {
        // 연료 양
        totalFuel.text = total_oil_storage.ToString();

        // 유류 보유량 (현재 유류량 / 최대 유류량)
        holdingCapacity.text = Currency.currency((int)ij.HoldingFuel) + " Mℓ";

        // 유류 저장 최대 용량
        fuelStorageCapacity.text = Currency.currency(40 * total_oil_storage) + " Mℓ";

        // The fill ratio uses the same 40-times capacity as the text above.
        fuelCapacity.value = ij.HoldingFuel / (40 * total_oil_storage);

        // 현재 연료 평균 단가
        fuelAveragePrice.text = "( " + lang_mgr.getString("averagepurchaseprice") + " : $ " + Currency.currencyL(ij.AveFuelPrice) + "/Mℓ )";

        // 국제유가 표기
        currentWholesalePrice.text = CustomCurrency("$ ", ij.FuelPriceHistory[0] * discountRate, "K/Mℓ");
        SelectTab(now_tab);
    }

    public void UpdateView()
    {
        if (ij == null) return;

        //구매 탭
        if (now_tab == 0)
        {
            //panel on/off
            panel[0].SetActive(true);
            panel[1].SetActive(false);

            //tab image
            tab[0].image.sprite = tabImage[0];
            tab[1].image.sprite = tabImage[1];

            //tab size
            rt_tab_purchase.sizeDelta = on_tab_size;
            rt_tab_sell.sizeDelta = off_tab_size;

            //tab transtion
            tab[0].transition = Button.Transition.None;
            tab[1].transition = Button.Transition.ColorTint;

            //tab disable
            tab[0].interactable = false;

            //tab enable
            tab[1].interactable = true;

            // 구매할 연료 감소 기능
            if (fuel_count == 0)
                SetGui.SetButtonDisable(fuelPurchaseMinus);
            else
                SetGui.SetButtonEnable(fuelPurchaseMinus);

            // 구매할 연료 증가 기능
            if ((int)((fuel_count + 1) * (ij.FuelPriceHistory[0] * discountRate) + 0.5f) > ij.CompanyCash)
            {
                SetGui.SetButtonDisable(fuelPurchasePlus);
                SetGui.SetButtonDisable(fuelPurchaseFull);
            }
            else if (ij.HoldingFuel + fuel_count >= total_oil_storage * 40)
            {
                SetGui.SetButtonDisable(fuelPurchasePlus);
                SetGui.SetButtonDisable(fuelPurchaseFull);
            }
            else
            {            
                SetGui.SetButtonEnable(fuelPurchasePlus);
                SetGui.SetButtonEnable(fuelPurchaseFull);
            }

            // 구매할 연료 갱신
            fuelPurchaseCount.text = Currency.currency(fuel_count) + " Mℓ";

            // 예상 금액 갱신
            fuel_price = (int)(fuel_count * (ij.FuelPriceHistory[0] * discountRate) + 0.5f);
            fuelPurchasePrice.text = "$ " + Currency.currencyL(fuel_price);

            // 구매 버튼 감소
            
            if (fuel_count == 0)
                SetGui.SetButtonDisable(fuelPurchaseButton);
            else
                SetGui.SetButtonEnable(fuelPurchaseButton);
           
        }
        else
        {
            panel[0].SetActive(false);
            panel[1].SetActive(true);

            //tab image
            tab[0].image.sprite = tabImage[1];
            tab[1].image.sprite = tabImage[0];

            //tab size
            rt_tab_purchase.sizeDelta = off_tab_size;
            rt_tab_sell.sizeDelta = on_tab_size;
      
            //tab transtion
            tab[0].transition = Button.Transition.ColorTint;
            tab[1].transition = Button.Transition.None;

            //tab enable
            tab[0].interactable = true;

            //tab disable
            tab[1].interactable = false;

            // 판매할 석유 감소 기능
            if (fuel_count == 0)
                SetGui.SetButtonDisable(fuelSellMinus);
            else
                SetGui.SetButtonEnable(fuelSellMinus);

            // 판매할 석유 증가 기능
            if ((fuel_count + 1) > ij.HoldingFuel)
            {
                SetGui.SetButtonDisable(fuelSellPlus);
                SetGui.SetButtonDisable(fuelSellFull);
            }
            else
            {
                SetGui.SetButtonEnable(fuelSellPlus);
                SetGui.SetButtonEnable(fuelSellFull);
            }

            // 판매할 석유 갱신
            fuelSellCount.text = Currency.currency(fuel_count) + " Mℓ";

            // 예상 가격 갱신
            fuel_price = (int)(fuel_count * ij.FuelPriceHistory[0] * discountRate * 0.98f + 0.5f);
            fuelSellPrice.text = "$ " + Currency.currencyL(fuel_price);

            // 매각 버튼 감소
            if (fuel_count == 0)
                SetGui.SetButtonDisable(fuelSellButton);
            else
                SetGui.SetButtonEnable(fuelSellButton);
 
        }
    }

    public void OnTouchMinus(int tab)
    {
        // Serves both tabs because fuel_count is shared; at 0 it returns with no sound.
        if (fuel_count <= 0) return;

        ij.PlaySound_PlusMinus();

        fuel_count--;
        UpdateView();
    }

    public void OnTouchPlus(int tab)
    {
        if (now_tab == 0)
        {
            // Repeats UpdateView's limit checks, so a held long-press stops at the limit without
            // playing a sound.
            if ((int)((fuel_count + 1) * (ij.FuelPriceHistory[0] * discountRate) + 0.5f) > ij.CompanyCash) return;
            if (ij.HoldingFuel + fuel_count >= total_oil_storage * 40) return;

            ij.PlaySound_PlusMinus();

            fuel_count++;
            UpdateView();
        }
        else
        {
            if ((fuel_count + 1) > ij.HoldingFuel) return;

            ij.PlaySound_PlusMinus();

            fuel_count++;
            UpdateView();
        }
    }

    public void OnTouchFull(int tab)
    {
        ij.PlaySound_ClickButton();

        fuel_count = 0;

        if (now_tab == 0)
        {
            // Counts up from 0 one unit at a time; i equals fuel_count on each pass, so the loop
            // stops when the next unit is unaffordable or when storage is full.
            for (int i = 0; (int)((i + 1) * (ij.FuelPriceHistory[0] * discountRate) + 0.5f) <= ij.CompanyCash; i++)
            {
                if (ij.HoldingFuel + fuel_count >= total_oil_storage * 40)
                {         
                    UpdateView();
                    return;
                }
                fuel_count++;
            }
        }
        else
        {
            // Ends at the largest whole count not above HoldingFuel.
            for (int i = 0; (i + 1) <= ij.HoldingFuel; i++)
            {
                Debug.Log(i + " + 1 = " + i + 1 + " is true! fuel is " + ij.HoldingFuel);
                fuel_count++;
            }
        }
        Debug.Log("count is " + fuel_count);
        UpdateView();
    }

    // 그래프 호출 (그래프 EVN 설정)
    void AddGraph(int start_array_idx, int lines, Color line_color, float line_width, Color frame_color, float frame_width,
        int x_points, int x_grid_gap, string x_axis_label, string y_axis_label, long y_max_value)
    {
        // Each call adds another GraphView component, then copies the settings before drawing into
        // graphPanel.
        GraphView graph = gameObject.AddComponent<GraphView>();

        graph.start_array_idx = start_array_idx;
        graph.lines = lines;
        graph.line_color = line_color;
        graph.line_width = line_width;
        graph.frame_color = frame_color;
        graph.frame_width = frame_width;
        graph.x_points = x_points;
        graph.x_grid_gap = x_grid_gap;
        graph.x_axis_label = x_axis_label;
        graph.y_axis_label = y_axis_label;
        graph.y_max_value = y_max_value;

        graph.drawGraph(ij, graphPanel.rectTransform);

        // Deactivating and reactivating the GameObject reruns its OnDisable and OnEnable callbacks
        // after drawing.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void SelectTab(int index)
    {
        // Clicking the tab already shown does nothing; a real switch clears fuel_count, because
        // the two tabs have different limits.
        if (now_tab == index) return;

        ij.PlaySound_ClickButton();

        now_tab = index;
        fuel_count = 0;
        UpdateView();
    }

    public void OnTouchPurchase()
    {
        ij.PlaySound_ClickButton();

        // Fields are joined by a backtick and a space: request id, count, 1 for buy, user id,
        // password; selling sends 0 in the third field.
        string data = Global.GetRequestID() + "` " + fuel_count + "` 1` " + ij.UserID + "` " + ij.Passwd;
        // Set before sending so that the response is handled as a purchase.
        request_idx = REQUEST.BUY_FUEL;
        RequestToServer("invest/trade_fuel_1.php", data);
    }

    public void OnTouchSell()
    {
        ij.PlaySound_ClickButton();

        string data = Global.GetRequestID() + "` " + fuel_count + "` 0` " + ij.UserID + "` " + ij.Passwd;
        request_idx = REQUEST.SELL_FUEL;
        RequestToServer("invest/trade_fuel_1.php", data);
    }

    public void OnTouchClose()
    {
        // The parent is refreshed only if one was set, and it may lack an UpdateView receiver.
        if (parent_vc != null)
            parent_vc.SendMessage("UpdateView", SendMessageOptions.DontRequireReceiver);

        // Removes the VectorLine canvas, along with the graph drawn on it, before the screen
        // itself is destroyed.
        Destroy(VectorLine.canvas.gameObject);
        ij.PlaySound_BackButton();
        Destroy(this.gameObject);
    }

    // 유류 정보 표기
    public void OnFuelValueChanged()
    {
        if (ij == null) return;

        // 소수 1자리까지 표현
         if (fuelCapacity.value < 0.01f)
            fuelCapacityText.text = string.Format("0{0:#.0 %}", fuelCapacity.value);
        else
            fuelCapacityText.text = string.Format("{0:#.0 %}", fuelCapacity.value);
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.BUY_FUEL)
        {
            if (content.Equals("trade_fuel_ok"))
            {
                // 평단가 계산
                ij.AveFuelPrice = (int)((ij.HoldingFuel * ij.AveFuelPrice + (fuel_count * ij.FuelPriceHistory[0] * discountRate) + 0.5f) / (ij.HoldingFuel + fuel_count));
                ij.HoldingFuel += fuel_count;
                ij.CompanyCash -= fuel_price;
                // Runs before fuel_count is cleared, so the labels and gauge show the new totals.
                FuelInfoUpdate();

                fuel_count = 0;
                UpdateView();

                UpdateMoneyView();

                showDelayMessageBox(1, 48); // 탱크 필요 효과 메시지
            }
            else
            {
                // The server's reply text is stored in brackets before the error box is shown.
                ij.MessageAdd = string.Format("[{0}]", content);
                showMessageBox(2, 15); // 네트워크 오류입니다!
            }
        }
        else if (request_idx == REQUEST.SELL_FUEL)
        {
            if (content.Equals("trade_fuel_ok"))
            {
                // Selling leaves AveFuelPrice unchanged.
                ij.HoldingFuel -= fuel_count;
                ij.CompanyCash += fuel_price;
                FuelInfoUpdate();

                fuel_count = 0;
                UpdateView();

                UpdateMoneyView();

                showDelayMessageBox(1, 48); // 탱크 필요 효과 메시지
            }
            else
            {
                ij.MessageAdd = string.Format("[{0}]", content);
                showMessageBox(2, 15); // 네트워크 오류입니다!                
            }
        }
    }

    /// <summary>
    /// Overloads are chosen by the value's type; head and tail go inside the custom format string,
    /// so any format characters in them would be read as placeholders, not as text. The float form
    /// keeps one decimal, while the long and int forms keep none.
    /// </summary>
    private string CustomCurrency(string head, float value, string tail)
    {
        return string.Format("{0:" + head + ",#,0.0" + tail + "}", value);
    }

    private string CustomCurrency(string head, long value, string tail)
    {
        return string.Format("{0:" + head + "#,0" + tail + "}", value);
    }

    private string CustomCurrency(string head, int value, string tail)
    {
        return string.Format("{0:" + head + "#,0" + tail + "}", value);
    }

    public void OnTouchDebug()
    {
        // Logs only the company cash, and does nothing while ij is null.
        if (ij == null) return;

        Debug.Log("#\tD E B U G\t#");
        Debug.Log(string.Empty);
        Debug.Log(ij.CompanyCash);
        Debug.Log(string.Empty);
        Debug.Log("################");
    }
}
