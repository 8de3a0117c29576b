/*
 * Runs a slot-request panel for the airport chosen by ij.SelectedCityforAirport and
 * ij.SelectedAirportforAirport. The player sets setNum with plus, minus and max, then sends a
 * normal, express or cancel request. viewDidLoad reads the airport's owned slots and pending
 * request into ownedSlot and setNum, and updateView redraws counts, cost and button states after
 * every change. Holding plus or minus is spread across Update, a repeating coroutine and
 * LateUpdate, which share _isButtonTouchState. Each send records its kind in request_idx and
 * slot_request_type, and ResponseFromServer uses them to apply the reply to ij's airport and
 * request-timer tables, refresh other panels and destroy this panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Panel component built on NetworkObject, using the inherited RequestToServer, ResponseFromServer,
/// message-box and closeMessageYes hooks. Every limit below is read fresh from the selected
/// airport's entries in ij.UserAirport and ij.AirportInfo, except ownedSlot, which is cached.
/// </summary>
public class SlotManager : NetworkObject {

    /// <summary>
    /// Found by tag in Start and used after each successful reply to reload the airport view; it is
    /// null until Start runs.
    /// </summary>
    private AirportUIManager _AirportUIManager = null;

    public Text textTitle;

    public Text textRequestSlotText;
    public Text textRequestSlotNum;
    public Button buttonMinus;
    public Button buttonPlus;
    public Button buttonMax;
    public Button buttonClose;
    public Button buttonCloseFrame;
    public Image imageMessage;
    public Text textMessage;
    public UnityEngine.GameObject imageRequestSubFrame;
    /// <summary>
    /// Three sub-option toggles indexed 0 to 2, matched by index to checkRequestSub and
    /// ij.CheckSlotRequestSub.
    /// </summary>
    public Button[] buttonRequestSub = new Button[3];
    public Text textRequestSubText;

    public Text textTotalSlotsText;
    public Text textTotalSlots;
    public Text textMonthlyCostText;
    public Text textMonthlyCost;

    public Button buttonRequest;
    public Button buttonUrgentRequest;

    public Sprite spriteCheck;
    public Sprite spriteUnCheck;

    /// <summary>
    /// Local copy of the three toggles; updateSubRequest flips this copy and writes the result back
    /// to ij.CheckSlotRequestSub, so both agree after each toggle.
    /// </summary>
    private bool[] checkRequestSub = new bool[3];
    /// <summary>
    /// True while plus or minus is held; it keeps the repeat coroutine looping and stops Update
    /// from starting a second routine.
    /// </summary>
    private bool _isButtonTouchState;
    /// <summary>
    /// Handle of the most recent repeat coroutine, kept so stopChangeValue can stop it.
    /// </summary>
    private Coroutine _changeValueRoutine;

    /// <summary>
    /// Owned slot count cached by viewDidLoad; updateView adds setNum to it for the total and the
    /// cost, so it must be reloaded through updateTotalView after owned_slot changes.
    /// </summary>
    int ownedSlot;
    /// <summary>
    /// Requested change in slots, the value shown and sent. It is positive to ask for more and can
    /// go negative to give back owned but unused slots: with owned_slot 10 and used_slot 6, minus
    /// stops at -4.
    /// </summary>
    int setNum;
    /// <summary>
    /// 0 for a normal request and 1 for express; ResponseFromServer uses it to decide between
    /// starting a timer and adding the slots at once.
    /// </summary>
    int slot_request_type;
    /// <summary>
    /// Time held so far, counted by the repeat coroutines; stepping starts only once it reaches
    /// 0.5.
    /// </summary>
    float buttonDelayTime;

    /// <summary>
    /// Upper bound on free slots after the change (setNum + owned_slot - used_slot); plus and
    /// MaxSlot stop before reaching it.
    /// </summary>
    const int marginSlot = 50;

    private enum REQUEST {
        REQUEST_SLOT,
        REQUEST_CANCEL_SLOT
    }

    /// <summary>
    /// Set just before RequestToServer and read in ResponseFromServer to choose how the reply is
    /// parsed.
    /// </summary>
    private REQUEST request_idx;

    /// <summary>
    /// Order matters: viewDidLoad loads setNum before the tutorial overrides it, and updateView
    /// runs afterwards so the override is what gets shown.
    /// </summary>
    void Start() {
        // 사용객체 가져오기
        _AirportUIManager = GameObject.FindWithTag("UICanvas").GetComponent<AirportUIManager>();

        viewDidLoad();
        // The tutorial forces a request of 20 with the counter and office sub-options on, before
        // these are copied into checkRequestSub below.
        if (ij.TutorialOn) {
            setNum = 20;
            ij.CheckSlotRequestSub[0] = true;
            ij.CheckSlotRequestSub[1] = true;
        }
        updateView();
        updateText();

        for (int i = 0; i < 3; i++) {
            checkRequestSub[i] = ij.CheckSlotRequestSub[i];
        }

        // Sub-options are offered only at an airport where the player owns no slots, counter,
        // office or warehouse, and only while no request is pending. Elsewhere the frame stays
        // hidden, which also makes RequestSlot send 0 for every sub flag.
        if (ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot <= 0 &&
            ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].counter <= 0 &&
            ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].office <= 0 &&
            ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].warehouse <= 0) {
            if (ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].request_slot != 0) {
                imageRequestSubFrame.SetActive(false);
            }
            else {
                imageRequestSubFrame.SetActive(true);
            }

            for (int i = 0; i < 3; i++) {
                if (checkRequestSub[i]) {
                    buttonRequestSub[i].image.sprite = spriteCheck;
                }
                else {
                    buttonRequestSub[i].image.sprite = spriteUnCheck;
                }
            }
        }
        else {
            imageRequestSubFrame.SetActive(false);
        }
    }

    /// <summary>
    /// Starts a press-and-hold on plus or minus. The press is matched by comparing the
    /// EventSystem's selected object with each button. Presses are ignored during the tutorial and
    /// while a hold is already active.
    /// </summary>
    void Update() {
        if (Input.GetButtonDown("Fire1") && !_isButtonTouchState && !ij.TutorialOn) {        // "Fire1" 버튼을 클릭했다면
            Debug.Log("Begin");
            if (buttonMinus.gameObject == EventSystem.current.currentSelectedGameObject) {    // UI를 클릭한 객체가 lefButton이면
                // Minus is allowed while free slots after the change stay above zero, so setNum
                // may drop below zero but never below used_slot - owned_slot.
                if ((setNum + ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot - ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) > 0) {
                    buttonDelayTime = 0.0f;
                    ij.PlaySound_PlusMinus();
                    setNum--;
                    updateView();
                    // The hold flag is set after updateView, so a cap reached by this first step
                    // does not end the hold; the coroutine's own bound check then keeps setNum in
                    // range until release.
                    _isButtonTouchState = true;
                    _changeValueRoutine = StartCoroutine(OnMinus());
                }

            }
            else if (buttonPlus.gameObject == EventSystem.current.currentSelectedGameObject) { // UI를 클릭한 객체가 rightButton면
                // Plus is allowed below the airport's remaining slots (total_slot - used_slot) and
                // below 20; with 12 remaining and setNum at 12, nothing happens.
                if (setNum < (ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].total_slot - ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) && setNum < 20) {
                    // Third cap: free slots after the change must stay under marginSlot. When that
                    // cap is hit, any hold is ended.
                    if ((setNum + ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot - ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) < marginSlot) {
                        buttonDelayTime = 0.0f;
                        ij.PlaySound_PlusMinus();
                        setNum++;
                        updateView();
                        _isButtonTouchState = true;
                        _changeValueRoutine = StartCoroutine(OnPlus());
                    }
                    else {
                        // 컨트롤 에러 처리 추가.
                        stopChangeValue();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Release is handled in LateUpdate, after the frame's Update and coroutine steps, and only
    /// while a hold is active.
    /// </summary>
    void LateUpdate() {
        if (Input.GetButtonUp("Fire1") && _isButtonTouchState) {
            stopChangeValue();
        }
    }

    /// <summary>
    /// This ends the hold state and stops the repeat loop that the press started, and clears the
    /// selection so the next Fire1 press is not matched to a stale button.
    /// </summary>
    void stopChangeValue() {
        _isButtonTouchState = false;
        if (_changeValueRoutine != null) {
            StopCoroutine(_changeValueRoutine);
        }
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Repeat loop for a held minus. It ticks every 0.05 s and spends the first half second as a
    /// delay. After that it lowers setNum by one per tick while free slots after the change stay
    /// positive, until stopChangeValue clears the flag or stops the routine.
    /// </summary>
    IEnumerator OnMinus() {
        while (_isButtonTouchState) {
            yield return new WaitForSeconds(0.05f);
            // Update resets buttonDelayTime to 0 before starting the routine, so about ten ticks
            // pass before the first repeat.
            if (buttonDelayTime < 0.5f) {
                buttonDelayTime += 0.05f;
            }
            else {
                if ((setNum + ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot - ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) > 0) {
                    ij.PlaySound_PlusMinus();
                    setNum--;    // 값을 낮춘다.
                    updateView();
                }
            }
        }
    }

    /// <summary>
    /// Repeat loop for a held plus, with the same timing as OnMinus. Before each step it applies
    /// the same three caps as Update.
    /// </summary>
    IEnumerator OnPlus() {
        while (_isButtonTouchState) {
            yield return new WaitForSeconds(0.05f);
            if (buttonDelayTime < 0.5f) {
                buttonDelayTime += 0.05f;
            }
            else {
                if (setNum < (ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].total_slot - ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) && setNum < 20) {
                    if ((setNum + ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot - ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) < marginSlot) {
                        ij.PlaySound_PlusMinus();
                        setNum++;  // 값을 높힌다.
                        updateView();
                    }
                    else {
                        // 컨트롤 에러 처리 추가.
                        stopChangeValue();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Public entry that reloads ownedSlot and setNum from ij and redraws, for use after the
    /// airport data has changed.
    /// </summary>
    public void updateTotalView() {
        viewDidLoad();
        updateView();
    }

    /// <summary>
    /// Sets the panel mode from the stored request_slot. Non-zero means a request is pending, so
    /// the request button becomes cancel and the stepper is hidden; zero restores the stepper. It
    /// also sets ij.CheckRequestSlot, which RequestSlot uses to choose between request and cancel.
    /// </summary>
    void viewDidLoad() {
        ownedSlot = ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot;
        setNum = ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].request_slot;
        Debug.Log("Set Num : " + setNum);

        Etc.Classes.Lang.Lang lang = new Etc.Classes.Lang.Lang("language", "requestslot_" + ij.Language);
        if (setNum != 0) {
            ij.CheckRequestSlot = true;

            buttonRequest.transform.FindChild("Text").GetComponent<Text>().text = lang.getString("cancel");

            buttonMinus.gameObject.SetActive(false);
            buttonPlus.gameObject.SetActive(false);
            buttonMax.gameObject.SetActive(false);
        }
        else {
            ij.CheckRequestSlot = false;
            buttonRequest.transform.FindChild("Text").GetComponent<Text>().text = lang.getString("request");

            buttonMinus.gameObject.SetActive(true);
            buttonPlus.gameObject.SetActive(true);
            buttonMax.gameObject.SetActive(true);
            SetGui.SetButtonDisable(buttonRequest);

            // setNum is 0 on this branch, so minus is disabled when used_slot is at least
            // owned_slot, leaving no unused slot to give back. Otherwise plus and max are disabled
            // if the airport has no remaining slots.
            if ((ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot - ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot) >= setNum) {
                SetGui.SetButtonDisable(buttonMinus);
            }
            else {
                if ((ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].total_slot - ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) <= setNum) {
                    SetGui.SetButtonDisable(buttonPlus);
                    SetGui.SetButtonDisable(buttonMax);
                }
            }
        }

        // The urgent button is shown only when no request is pending.
        if (ij.CheckRequestSlot == false)
            buttonUrgentRequest.gameObject.SetActive(true);
        else
            buttonUrgentRequest.gameObject.SetActive(false);
    }

    /// <summary>
    /// Redraws from setNum after every change and sets each button's state. The total is ownedSlot
    /// + setNum, and the monthly cost is that total times slot_cost: owned 10, setNum 5 and
    /// slot_cost 100 give 15 and 1500, which is passed to Currency.currency.
    /// </summary>
    void updateView() {
        textRequestSlotNum.text = setNum.ToString();

        // The warning shows once the request would take all of the airport's remaining slots, for
        // example 8 remaining and setNum 8.
        if ((ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].total_slot - ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot - setNum) <= 0) {
            imageMessage.gameObject.SetActive(true);
        }
        else {
            imageMessage.gameObject.SetActive(false);
        }

        int setTotalSlot = ownedSlot + setNum;
        textTotalSlots.text = setTotalSlot.ToString();
        textMonthlyCost.text = Currency.currency(setTotalSlot * ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].slot_cost);

        // Zero disables both sends; a negative setNum, which gives slots back, allows only the
        // normal request.
        if (setNum == 0) {
            SetGui.SetButtonDisable(buttonRequest);
            SetGui.SetButtonDisable(buttonUrgentRequest);
        }
        else if (setNum < 0) {
            SetGui.SetButtonEnable(buttonRequest);
            SetGui.SetButtonDisable(buttonUrgentRequest);
        }
        else {
            // For a Platinum player outside the tutorial with no pending request, the normal
            // request is disabled and only urgent is offered. For Platinum, urgent sends express
            // without a confirmation.
            if (ij.UserVIP == Global.VIP.Platinum && !ij.TutorialOn && ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].request_slot == 0) {
                SetGui.SetButtonDisable(buttonRequest);
            }
            else {
                SetGui.SetButtonEnable(buttonRequest);
            }
            SetGui.SetButtonEnable(buttonUrgentRequest);
        }

        // Same three caps as the plus button; reaching any of them disables plus and max and ends
        // a running hold.
        if (setNum == 20 ||
            setNum == ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].total_slot - ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot ||
            (setNum + ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot - ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) >= marginSlot) {
            SetGui.SetButtonDisable(buttonPlus);
            SetGui.SetButtonDisable(buttonMax);
            // 컨트롤 에러 처리 추가.
            stopChangeValue();
        }
        else {
            SetGui.SetButtonEnable(buttonPlus);
            SetGui.SetButtonEnable(buttonMax);
        }

        // Free slots after the change reaching zero is the floor for minus.
        if ((setNum + ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot - ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) == 0) {
            SetGui.SetButtonDisable(buttonMinus);
            // 컨트롤 에러 처리 추가.
            stopChangeValue();
        }
        else {
            SetGui.SetButtonEnable(buttonMinus);
        }

        // At this tutorial step every control except the request button is locked, including the
        // frame's close, so the step can only go on by sending.
        if (ij.TutorialOn && ij.TutorialIdx == 20) {
            SetGui.SetButtonDisable(buttonMax);
            SetGui.SetButtonDisable(buttonUrgentRequest);
            SetGui.SetButtonDisable(buttonMax);
            SetGui.SetButtonDisable(buttonMinus);
            SetGui.SetButtonDisable(buttonPlus);
            SetGui.SetButtonDisable(buttonClose);
            for (int i = 0; i < 3; i++) {
                SetGui.SetButtonDisable(buttonRequestSub[i]);
            }
            buttonCloseFrame.interactable = false;
        }
    }

    /// <summary>
    /// Takes a toggle index from 0 to 2. It flips the toggle, mirrors it into ij and stores it in
    /// PlayerPrefs as 1 or 0. Index 0 uses the counter key, 1 the office key, and any other value
    /// the cargo key.
    /// </summary>
    public void updateSubRequest(int button) {
        checkRequestSub[button] = !checkRequestSub[button];
        ij.CheckSlotRequestSub[button] = checkRequestSub[button];
        if (button == 0) {
            if (ij.CheckSlotRequestSub[button] == true) {
                PlayerPrefs.SetInt("SLOT_SUB_COUNTER", 1);
            }
            else {
                PlayerPrefs.SetInt("SLOT_SUB_COUNTER", 0);
            }
        }

        else if (button == 1) {
            if (ij.CheckSlotRequestSub[button] == true) {
                PlayerPrefs.SetInt("SLOT_SUB_OFFICE", 1);
            }
            else {
                PlayerPrefs.SetInt("SLOT_SUB_OFFICE", 0);
            }
        }

        else {
            if (ij.CheckSlotRequestSub[button] == true) {
                PlayerPrefs.SetInt("SLOT_SUB_CARGO", 1);
            }
            else {
                PlayerPrefs.SetInt("SLOT_SUB_CARGO", 0);
            }
        }

        if (checkRequestSub[button]) {
            buttonRequestSub[button].image.sprite = spriteCheck;
        }
        else {
            buttonRequestSub[button].image.sprite = spriteUnCheck;
        }
    }

    /// <summary>
    /// Fills the static labels from the Lang table named requestslot_ plus ij.Language, and returns
    /// without change when ij is null.
    /// </summary>
    public void updateText() {
        if (ij == null) {
            return;
        }
        Etc.Classes.Lang.Lang lang = new Etc.Classes.Lang.Lang("language", "requestslot_" + ij.Language);
        this.textTitle.text = lang.getString("title");
        this.textRequestSlotText.text = lang.getString("requestslottext");
        this.textMessage.text = lang.getString("message");
        this.textTotalSlotsText.text = lang.getString("totalslot");
        this.textMonthlyCostText.text = lang.getString("totalcost");
        this.buttonUrgentRequest.transform.FindChild("Text").GetComponent<Text>().text = lang.getString("urgentrequest");
    }

    /// <description>Max슬롯 요청</description>
    public void MaxSlot() {
        // This counts upward under the same three caps as the plus button and stops at the first
        // cap reached, so the result is at most 20.
        int maxSetNum = 0;
        // Worked example: remaining slots 7, owned_slot 45, used_slot 0. The free-slot cap allows
        // i only up to 4, so the count stops at 5, before the remaining-slot cap of 7.
        for (int i = 0; i < 20; i++) {
            if (i < (ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].total_slot - ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) && i < 20) {
                if ((i + ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot - ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot) < marginSlot) {
                    maxSetNum++;
                }
                else {
                    break;
                }
            }
            else {
                break;
            }
        }
        // Replaces setNum outright, so a negative value is lost; with no remaining slots the
        // result is 0.
        setNum = maxSetNum;
        ij.PlaySound_ClickButton();
        updateView();
    }

    /// <description>슬롯 요청 메세지 출력</description>
    public void RequestSlot() {
        // check becomes 1 if this airport already holds one of the request tracking entries.
        int check = 0;

        for (int i = 0; i < ij.User.request_slot_max; i++) {
            if (ij.SlotRequestAirportIdx[i, 0] == ij.SelectedCityforAirport &&
                ij.SlotRequestAirportIdx[i, 1] == ij.SelectedAirportforAirport) {
                check = 1;
                break;
            }
        }

        // Counts tracking entries whose timer is still running. If all request_slot_max of them
        // are busy and none belongs to this airport, message 57 is shown with the limit and
        // nothing is sent.
        int remainCount = 0;
        for (int i = 0; i < ij.User.request_slot_max; i++) {
            if (ij.RemainSlotRequestSecond[i] > 0) {
                remainCount++;
            }
        }

        if (remainCount == ij.User.request_slot_max && check == 0) {
            ij.MessageAdd = ij.User.request_slot_max.ToString();
            showMessageBox(2, 57);
            return;
        }

        // false sends a new request and true cancels the pending one, per the flag set in
        // viewDidLoad.
        if (ij.CheckRequestSlot == false) {
            int[] checkSub = new int[3];
            for (int i = 0; i < 3; i++) {
                // A sub flag is sent as 1 only when the sub-option frame is visible and its toggle
                // is on.
                if (imageRequestSubFrame.activeSelf && ij.CheckSlotRequestSub[i]) {
                    checkSub[i] = 1;
                }
                else {
                    checkSub[i] = 0;
                }
            }
            slot_request_type = 0;
            // Fields are joined with a backtick and a space: request ID, city, airport, setNum,
            // the three sub flags, ij.UserID and ij.Passwd.
            StringBuilder contentBuilder = new StringBuilder(string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}", Global.GetRequestID(), ij.SelectedCityforAirport, ij.SelectedAirportforAirport, setNum, checkSub[0], checkSub[1], checkSub[2], ij.UserID, ij.Passwd));
            request_idx = REQUEST.REQUEST_SLOT;
            RequestToServer("airport/request_slot_3.php", contentBuilder.ToString());
        }
        else {
            // The cancel payload carries only the request ID, city, airport, ij.UserID and
            // ij.Passwd, with the same separator.
            StringBuilder contentBuilder = new StringBuilder(Global.GetRequestID().ToString());
            contentBuilder.Append("` " + ij.SelectedCityforAirport);
            contentBuilder.Append("` " + ij.SelectedAirportforAirport);
            contentBuilder.Append("` " + ij.UserID);
            contentBuilder.Append("` " + ij.Passwd);
            request_idx = REQUEST.REQUEST_CANCEL_SLOT;
            RequestToServer("airport/request_cancel_slot_1.php", contentBuilder.ToString());
        }
    }

    /// <description>급행 슬롯 요청</description>
    public void UrgentRequestSlot() {
        // Platinum players send express directly. Others see confirmation 77 with a price:
        // SlotRequestExpressCredit[0] for up to 10 slots and [1] above that, so setNum 10 uses the
        // first and 11 the second.
        if (ij.UserVIP == Global.VIP.Platinum) {
            requestSlotExpress();
        }
        else {
            int price;
            if (setNum <= 10) {
                price = ij.SlotRequestExpressCredit[0];
            }
            else {
                price = ij.SlotRequestExpressCredit[1];
            }
            ij.MessageAdd = price.ToString();
            showMessageBox(3, 77);
        }
    }

    /// <summary>
    /// Ends any hold, then destroys the parent object, so the whole panel goes and not just this
    /// component.
    /// </summary>
    public void Close() {
        ij.PlaySound_ClosingPage();
        stopChangeValue(); // 컨트롤 에러 처리 추가.
        ij.IsAirportSubView = false;
        Destroy(transform.parent.gameObject);
    }

    // 슬롯 관련 Functions
    void searchSlotRequest() {
        // Refreshes remaining seconds only for tracking entries whose end time is still ahead of
        // ij.CurrentTime; entries that are empty or already past keep their old value.
        for (int i = 0; i < ij.User.request_slot_max; i++) {
            if (ij.SlotRequestTime[i] > 0 && ij.SlotRequestTime[i] > ij.CurrentTime) {
                ij.RemainSlotRequestSecond[i] = (int)Etc.Classes.Date.DateFunc.getTimeInterval(ij.CurrentTime, ij.SlotRequestTime[i]);
            }
        }
    }

    /// <summary>
    /// Builds the same payload as a new request in RequestSlot, but slot_request_type 1 makes
    /// ResponseFromServer add the slots as owned at once.
    /// </summary>
    void requestSlotExpress() {
        int[] checkSub = new int[3];
        for (int i = 0; i < 3; i++) {
            if (imageRequestSubFrame.activeSelf && ij.CheckSlotRequestSub[i]) {
                checkSub[i] = 1;
            }
            else {
                checkSub[i] = 0;
            }
        }
        slot_request_type = 1;
        StringBuilder contentBuilder = new StringBuilder(string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}", Global.GetRequestID(), ij.SelectedCityforAirport, ij.SelectedAirportforAirport, setNum, checkSub[0], checkSub[1], checkSub[2], ij.UserID, ij.Passwd));
        request_idx = REQUEST.REQUEST_SLOT;
        RequestToServer("airport/request_slot_express_4.php", contentBuilder.ToString());

    }

    /// <summary>
    /// On confirmation 58 it calls LoadInAppVC. On 77 it recomputes the express price with the same
    /// tiers as UrgentRequestSlot, and shows 58 instead of sending if ij.Credit is below that
    /// price.
    /// </summary>
    protected override void closeMessageYes() {
        base.closeMessageYes();
        if (ij.MessageIndex == 58) {
            LoadInAppVC();
        }
        if (ij.MessageIndex == 77) {
            int price;
            if (setNum <= 10) {
                price = ij.SlotRequestExpressCredit[0];
            }
            else {
                price = ij.SlotRequestExpressCredit[1];
            }
            if (ij.Credit < price) {
                showDelayMessageBox(3, 58);
            }
            else {
                requestSlotExpress();
            }
        }
    }

    /// <summary>
    /// Parses the reply for whichever request request_idx marks. A slot reply is split on
    /// backtick-space: the last token is the status, and the first is a number whose use depends on
    /// the status.
    /// </summary>
    protected override void ResponseFromServer(string content) {

        if (request_idx == REQUEST.REQUEST_SLOT) {
            string[] strArray = System.Text.RegularExpressions.Regex.Split(content, "` ");
            if (strArray[strArray.Length - 1].Equals("request_ok")) {
                // The requested amount is recorded on the user airport and added to the airport's
                // used_slot; a negative setNum lowers used_slot.
                ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].request_slot = setNum;
                ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot += setNum;
                if (slot_request_type != 1) {
                    // 슬롯 요청성공
                    if (setNum > 0 && !ij.TutorialOn) {
                        showMessageBox(1, 26);
                    }
                }
                // Normal request: the first tracking entry with time 0 gets an end time of
                // ij.CurrentTime plus the first token, or plus 1 when setNum is not positive, and
                // is tagged with this airport. If no entry is free, nothing is tracked.
                if (slot_request_type == 0) {
                    for (int i = 0; i < ij.User.request_slot_max; i++) {
                        if (ij.SlotRequestTime[i] == 0) {
                            ij.SlotRequestTime[i] = ij.CurrentTime;
                            if (setNum > 0) {
                                int remainedMin = int.Parse(strArray[0]);
                                ij.SlotRequestTime[i] = Etc.Classes.Date.DateFunc.getTimeSince(ij.SlotRequestTime[i], remainedMin);
                            }
                            else {
                                ij.SlotRequestTime[i] = Etc.Classes.Date.DateFunc.getTimeSince(ij.SlotRequestTime[i], 1);
                            }
                            ij.SlotRequestAirportIdx[i, 0] = ij.SelectedCityforAirport;
                            ij.SlotRequestAirportIdx[i, 1] = ij.SelectedAirportforAirport;
                            break;
                        }
                    }
                }
                else {
                    // Express: the slots just stored in request_slot move straight into
                    // owned_slot, and request_slot returns to 0. The credit cost in the first
                    // token is subtracted only when setNum is positive.
                    ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owned_slot += ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].request_slot;
                    ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].request_slot = 0;
                    if (setNum > 0) {
                        int credit = int.Parse(strArray[0]);
                        ij.Credit -= credit;
                    }
                    ij.MessageAdd = string.Format("{0}, {1}({2})", ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].name, ij.City[ij.SelectedCityforAirport].name, ij.CountryName[ij.City[ij.SelectedCityforAirport].country]);
                    showMessageBox(1, 56);
                }
                // Runs for both kinds after the tracking table is updated, so the remaining
                // seconds match the new entry.
                searchSlotRequest();
                ij.CheckRequestSlot = true;
                UpdateMoneyView();

                // Sub-options ordered with the request are applied only if their frame was
                // visible, which matches what was sent. Counter and office start at zero usage.
                if (imageRequestSubFrame.activeSelf) {
                    if (ij.CheckSlotRequestSub[0]) {
                        ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].counter = 1;
                        ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].counter_usage = 0.0f;
                    }
                    if (ij.CheckSlotRequestSub[1]) {
                        ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].office = 1;
                        ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].office_usage = 0.0f;
                    }
                    if (ij.CheckSlotRequestSub[2]) {
                        ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].warehouse = 1;
                    }
                }

                if (ij.TutorialOn && ij.TutorialIdx == 20) {
                    SceneLoader.tutorialMgr.Next();
                }

                // The airport view is refreshed before Close. Unity's Destroy takes effect at the
                // end of the frame, so the updates after Close still run.
                _AirportUIManager.updateTotalView();

                Close();
                SceneLoader.MainButtonMgr.gameObject.GetComponent<SideStatusManager>().UpdateView();
                SceneLoader.Cmgr.SetCityLabel();

                // When the city info panel is open, the airport row showing the third background
                // sprite is found before UpdateCityInfo redraws the rows. The same row then gets
                // that sprite back and a white slot symbol.
                if (ij.CityInfoOn && ij.SelectedCity >= 0) {
                    int idx = -1;
                    for (int i = 0; i < SceneLoader.Pmgr.airport_info_background.Length; i++) {
                        if (SceneLoader.Pmgr.airport_info_background[i].sprite == SceneLoader.Pmgr.airport_info_background_sprite[2]) {
                            idx = i;
                            break;
                        }
                    }

                    SceneLoader.Pmgr.UpdateCityInfo(ij.SelectedCity);

                    if (idx > -1) {
                        SceneLoader.Pmgr.airport_info_background[idx].sprite = SceneLoader.Pmgr.airport_info_background_sprite[2];
                        SceneLoader.Pmgr.airport_info_slot_symbol[idx].color = Color.white;
                    }
                }
            }
            else if (strArray[strArray.Length - 1].Equals("lack_of_slot")) {
                // The first token gives the airport's current used_slot; it is stored and the
                // airport view is reloaded before message 97.
                ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot = int.Parse(strArray[0]);
                _AirportUIManager.updateTotalView();

                // 메세지 추가
                showDelayMessageBox(2, 97);
            }
            else {
                // Any other reply is shown raw, in brackets, with message 15.
                ij.MessageAdd = string.Format("[{0}]", content);
                showDelayMessageBox(2, 15);
            }
        }
        else if (request_idx == REQUEST.REQUEST_CANCEL_SLOT) {
            // The cancel reply is compared whole, without splitting.
            if (string.Compare(content, "request_cancel_ok") == 0) {
                showMessageBox(1, 26);

                // Clears every tracking entry tagged with this airport. It then returns the
                // pending request_slot to the airport's used_slot and resets the request state, so
                // viewDidLoad shows the stepper again.
                for (int i = 0; i < ij.User.request_slot_max; i++) {
                    if (ij.SlotRequestAirportIdx[i, 0] == ij.SelectedCityforAirport &&
                        ij.SlotRequestAirportIdx[i, 1] == ij.SelectedAirportforAirport) {
                        ij.SlotRequestTime[i] = 0;
                        ij.RemainSlotRequestSecond[i] = 0;
                    }
                }

                ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].used_slot -= ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].request_slot;
                ij.UserAirport[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].request_slot = 0;
                ij.CheckRequestSlot = false;
                _AirportUIManager.updateTotalView();
                Close();
                SceneLoader.Cmgr.SetCityLabel();
            }
            else {
                ij.MessageAdd = string.Format("[{0}]", content);
                showDelayMessageBox(2, 15);
            }
        }
    }
}
