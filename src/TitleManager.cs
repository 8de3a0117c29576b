/*
 * Drives the title screen. On Start it builds the view from locally stored account values, then
 * starts a version check whose reply leads into a pre-channel check. Every server call goes
 * through RequestToServer, which shows an overlay and runs a retrying coroutine. The reply is
 * routed by request_idx, so each caller sets request_idx just before requesting. Registration,
 * developer login and social linking end by sending RequestLogin to the GameManager object or by
 * showing a message box. Account state lives in the PlayerPrefs keys CHECK_USER_ID and
 * CHECK_USER_PW, and a value counts as valid only at length 10.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using GalroVo;
using Etc.Classes.Lang;

public class TitleManager : BaseObject
{
    public InputField inputNickname;
    public Text textPlay;
	public Text textPreGame;
    public Button buttonPreGame;
    public Button buttonCodeDownload;
    public Button buttonMail;
    public Button buttonGameCenter;
    public Button buttonLoginDev;
    public Button buttonSignInSocial;

    public GroupAccount group_account;

    public Sprite[] spriteSocialIcons;

    /// <summary>
    /// Kept so a successful registration reply can destroy the nickname view that
    /// loadRegisterNicknameVC opened.
    /// </summary>
    private GameObject RegisterNicknameVC;
    private GameObject game_mgr;
    /// <summary>
    /// Single connecting overlay; it is null when none is shown, which lets loadConnectingVC avoid
    /// stacking duplicates.
    /// </summary>
    private GameObject connecting_vc;

    /// <summary>
    /// Set by loadRegisterNicknameVC and read later in RegisterNickname to decide whether the
    /// social ID goes into the registration body.
    /// </summary>
    private bool social_register;

    private enum REQUEST
    {
        REGISTER_USER,
        LOGIN_DEV,
        RESET_ACCOUNT,
        CHECK_PRE_CHANNEL,
        CHECK_SERVER_0,
        CHECK_SERVER_1,
        REGISTER_SOCIAL,
    }
    /// <summary>
    /// Identifies the outstanding request; Request and ResponseFromServer read it only after the
    /// reply arrives, so starting a second request before the first finishes reroutes the first
    /// reply.
    /// </summary>
    private REQUEST request_idx;

    //==========================================================================================
    // 초기화
    //==========================================================================================
    void Start()
	{
        game_mgr = GameObject.FindWithTag("GameManager");
        if(ij == null) ij = GameObject.FindWithTag("Global").GetComponent<Global>();
        ij.PrevSceneName = SceneManager.GetActiveScene().name;

        SceneLoader.SetPixelDragThreshold();

        this.updateView();

        // Languages 0, 2 and 3 get 40-point labels; every other language value gets 34.
        if (ij.Language == 0 || ij.Language == 2 || ij.Language == 3) { textPlay.fontSize = 40; textPreGame.fontSize = 40; }
        else { textPlay.fontSize = 34; textPreGame.fontSize = 34; }

        inputNickname.text = PlayerPrefs.GetString("NICKNAME_DEV");




        // Shows the language picker only on the first run; the flag is written right after the
        // picker is created, so later launches skip it even if no choice is made.
        if(PlayerPrefs.GetInt("SELECT_LANGUAGE", 0) == 0)
        {
            Instantiate(Resources.Load<GameObject>("SubView/Option/SelectLanguageVC"));
            PlayerPrefs.SetInt("SELECT_LANGUAGE", 1);
        }

        // Hidden until the version check reply reports a newer version.
        group_account.gameObject.SetActive(false);

        // Starts the check chain: a failure here falls back to the other server address, and any
        // reply then proceeds to checkPreChannel.
        this.request_idx = REQUEST.CHECK_SERVER_0;
        RequestToServer("login/check_version.php", string.Empty);
	}
    //<------------------------------------------------------------------------------------------

    //==========================================================================================
    // 로컬 데이터 초기화
    //==========================================================================================
    public void testInitUserInfo()
    {
        // One-time wipe guarded by the RESET key; DeleteAll also removes the stored ID and
        // password, and RESET is written back afterwards so later calls do nothing.
        if (PlayerPrefs.GetInt("RESET", 0) == 0)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("RESET", 1);

            ij.UserID = string.Empty;
            ij.Passwd = string.Empty;
        }
    }
    //<------------------------------------------------------------------------------------------

    public void updateView()
    {
        // A missing key returns an empty string, so a new install has length 0 and gets a fresh
        // password.
        string temp_pw = PlayerPrefs.GetString("CHECK_USER_PW");
        // temp_pw keeps the pre-generation value for the rest of this call, so the button and
        // label checks below still treat the password as absent until updateView runs again.
        if (temp_pw.Length != 10)
        {
            // PW 생성
            setPasswd();
        }

        // 길이 10 맞춰야됨(1.6.1 PW생성)
        string temp_id = PlayerPrefs.GetString("CHECK_USER_ID");
        // Mail and code download need a complete account, meaning both stored strings are exactly
        // 10 characters long.
        if(temp_id.Length == 10 && temp_pw.Length == 10)
        {
            buttonMail.interactable = true;
            buttonCodeDownload.interactable = true;
        }
        else
        {
            buttonMail.interactable = false;
            buttonCodeDownload.interactable = false;
        }

        // Strings come from the table for the current language index, e.g. language 2 reads from
        // "title_2".
        Lang lang = new Lang("language", "title_" + ij.Language.ToString());

        this.textPreGame.text = lang.getString("pregame");
        // The label reads register when no channel has been saved (SAVE_CH defaults to -1) or no
        // valid ID exists; otherwise it reads play.
        if (PlayerPrefs.GetInt("SAVE_CH", -1) == -1 || temp_id.Length != 10)
        {
            this.textPlay.text = lang.getString("register");
        }
        else
        {
            this.textPlay.text = lang.getString("play");
        }

        // The social button appears only when an earlier social link was rejected, a social ID is
        // available and a complete account exists; OnSignInSocial rechecks the same condition.
        if(PlayerPrefs.GetInt("SOCIAL_REJECTED") == 1 && Global.SocialID.Length > 0 && temp_id.Length == 10 && temp_pw.Length == 10)
        {
            buttonSignInSocial.gameObject.SetActive(true);
            buttonSignInSocial.GetComponent<Image>().sprite = this.spriteSocialIcons[0];
        }
        else
        {
            buttonSignInSocial.gameObject.SetActive(false);
        }

        buttonGameCenter.gameObject.SetActive(false);
    }

    // 사전 채널 등록여부 체크
    // return: "yes_pre_channel", "not_yet"
    void checkPreChannel()
    {
        // 회원 가입만 되어 있을 경우
        if(PlayerPrefs.GetString("CHECK_USER_ID").Length == 10 && PlayerPrefs.GetString("CHECK_USER_PW").Length == 10)
        {
            // Request fields are joined with a backtick and a space, the same separator
            // ResponseFromServer splits replies on.
            string body = PlayerPrefs.GetString("CHECK_USER_ID") + "` " + PlayerPrefs.GetString("CHECK_USER_PW");
            request_idx = REQUEST.CHECK_PRE_CHANNEL;
            // Without a complete account no request is sent, so the pre-game button keeps whatever
            // state the scene gave it.
            RequestToServer("login/check_pre_channel.php", body);
        }
    }

    // 로그인하기
    public void OnTouchLogin(int pre_game)
    {
        ij.PlaySound_LoginNewUser();


        // 개발자 로그인: 가짜 버튼(개발자 전용버튼에 숨겨져 있음)을 누르면 1로 세팅됨, 서버에서 자동로그인 체크 무시
        if (ij.DeveloperLogin == 1 || pre_game==1)
        {
            // 자동 로그인을 위해 ID, PW를 여기서 받아옴
            ij.UserID = PlayerPrefs.GetString("CHECK_USER_ID");
            // Stored credentials are loaded only for developer or pre-game logins; otherwise
            // UserID and Passwd keep whatever earlier code set.
            ij.Passwd = PlayerPrefs.GetString("CHECK_USER_PW");
        }
        // AT_Server::login/login_usr.php -> "login_ok", "userinfo_mismatch", "wrong_userid", "wrong_passwd", "usr_connection_lock", "mysql_conn_error", "mysql_attacked"
        ij.DeveloperLogin = 0;
        // DeveloperLogin was reset just above, so a value of 1 affects only this one call.
        ij.IsPreGame = pre_game;
        // The login itself runs on the GameManager object; if nothing there receives RequestLogin,
        // nothing happens and no error is raised.
        game_mgr.SendMessage("RequestLogin", SendMessageOptions.DontRequireReceiver);        
    }

    // 발사시뮬레이션
    public void OnTouchLandingSimulation()
    {
        ij.PlaySound_ClickButton();

        // Resets the first company's logo index and sets all 8 x 3 plane color entries to 255
        // before loading the simulator scene.
        ij.CompanyLogoIndex[0] = 0;
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                ij.CompanyPlaneColor[0, i, j] = 255;
            }
        }
        SceneManager.LoadScene("LandingSimulator");
    }

    // 트위터 방문
    public void OnTwitter()
    {
        game_mgr.SendMessage("openURL", "http://www.twitter.com/example_studio", SendMessageOptions.DontRequireReceiver);
    }

    // 페이스북 방문
    public void OnFaceBook()
    {
        // 앱으로 시도
        float clickTime = Time.timeSinceLevelLoad;
        // If the app link returns within one second of the click, the web page is opened as well.
        Application.OpenURL("fb://profile/100000000000000");

        // 웹으로 우회
        if (Time.timeSinceLevelLoad - clickTime <= 1.0f)
        {
            game_mgr.SendMessage("openURL", "http://facebook.com/example_studio", SendMessageOptions.DontRequireReceiver);
        }
    }

    // 점수 평가 받기 - 리더 보드 열기
    public void OnLeaderBoard()
    {
        ij.PlaySound_ClickButton();
        // gameCenterMgr may be absent, in which case the tap only plays the sound.
        if(SceneLoader.gameCenterMgr != null)
        {
            SceneLoader.gameCenterMgr.SendMessage("ShowLeaderboard", SendMessageOptions.DontRequireReceiver);
        }
    }

    // 제작진
    public void OnCredit()
    {
        ij.PlaySound_OpeningPage();

        GameObject creditVC = Resources.Load<GameObject>("SubView/Title/CreditVC");
		Instantiate(creditVC);
	}

    // 그래픽 설정
	public void OnGraphicSetting()
    {
        ij.PlaySound_OpeningPage();

        GameObject go = Resources.Load<GameObject>("SubView/Option/GraphicSettingVC");
		Instantiate(go);
	}

    // TIP
    public void OnTips()
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/Misc/WebViewVC"));
    }

    // 대리점 코드 다운로드
    public void OnCodeDownload()
    {
        // The account group is closed before each account subview opens, here and in OnCopyAccount
        // and OnMail.
        group_account.closeButton();

        GameObject go = Resources.Load<GameObject>("SubView/Title/CodeDownloadVC");
        Instantiate(go);
        
    }
    // 기기변경 코드 복사
    public void OnCopyAccount()
    {        
        group_account.closeButton();

        GameObject go = Resources.Load<GameObject>("SubView/Title/CopyAccountCodeVC");
        Instantiate(go);
    }
    // 우편함
    public void OnMail()
    {
        ij.PlaySound_OpeningPage();
        group_account.closeButton();

        GameObject go = Resources.Load<GameObject>("SubView/Message/MessageVC"); // 언타입에서 변경
        Instantiate(go);
    }

    // SNS 로그인
    public void OnSignInSocial()
    {
        string temp_id = PlayerPrefs.GetString("CHECK_USER_ID");
        string temp_pw = PlayerPrefs.GetString("CHECK_USER_PW");

        // This is the same condition that made the button visible in updateView, rechecked because
        // stored values may have changed since.
        if (PlayerPrefs.GetInt("SOCIAL_REJECTED") == 1 && Global.SocialID.Length > 0 && temp_id.Length == 10 && temp_pw.Length == 10)
        {
            int type = 1; // gpg
            string body = string.Format("{0}` {1}` {2}` {3}` {4}",
                type,
                Global.SocialID,
                0,
                temp_id,
                temp_pw
            );

            // The fields, in order, are type, social ID, a fixed 0, stored ID and stored password.
            this.request_idx = REQUEST.REGISTER_SOCIAL;
            RequestToServer("account/register_social_1.php", body);
        }
    }

    // 닉네임 입력뷰 로드
    public void loadRegisterNicknameVC(bool _social_register)
    {
        ij.PlaySound_OpeningPage();
        this.social_register = _social_register;
        GameObject go = Resources.Load<GameObject>("SubView/Title/RegisterNicknameVC");
        // The instance is kept so the REGISTER_USER reply can destroy it.
        RegisterNicknameVC = Instantiate(go);
    }


    // 닉네임 등록
    public void RegisterNickname(string nickname)
    {
        // Social registration sends flag 1 with the social ID; plain registration sends 0 with an
        // empty token.
        int social = 1;
        string social_token = Global.SocialID;
        if(!this.social_register)
        {
            social = 0;
            social_token = string.Empty;
        }
        string body = string.Format("{0}` {1}` {2}` {3}` {4}",
            ij.Passwd,
            nickname,
            1,
            social,
            social_token
        );

        // 회원가입: 아이디는 자동채번. ID, PW, 기본기종을 서버에 넘기고 상호명은 후에 입력.
        request_idx = REQUEST.REGISTER_USER;
        // The server assigns the ID; the reply handler stores it as CHECK_USER_ID, which completes
        // the account alongside the password made by setPasswd.
        RequestToServer("initial_set/register_user_1.php", body);
    }

    /// <summary>
    /// Builds a 10-character password from 36 symbols with a cryptographic generator, stores and
    /// saves it in PlayerPrefs, and sets Passwd.
    /// </summary>
    private void setPasswd()
    {
        string charSet = "abcdefghijklmnopqrstuvwxyz1234567890";

        StringBuilder pw = new StringBuilder();
        RandomNumberGenerator rng = RandomNumberGenerator.Create();
        byte[] buffer = new byte[1];
        for (int i = 0; i < 10; i++)
        {
            // Bytes 252 to 255 are redrawn because 252 is 7 x 36; accepting them would make the
            // first four symbols slightly more likely.
            do { rng.GetBytes(buffer); } while (buffer[0] >= 252);
            // Example: byte 250 gives 250 % 36 = 34, which selects '9' (letters take 0 to 25,
            // digits 1 to 9 take 26 to 34, and '0' is 35).
            int index = buffer[0] % 36;
            pw.Append(charSet[index].ToString());
        }

        PlayerPrefs.SetString("CHECK_USER_PW", pw.ToString());
        PlayerPrefs.Save();

        ij.Passwd = pw.ToString();
    }
    //==========================================================================================
    // Developer
    //==========================================================================================
    // [DEV] UI 함수
    //==========================================================================================
    public void OnInputNickname()
    {
        // Stored so Start can refill the developer nickname field on the next launch.
        PlayerPrefs.SetString("NICKNAME_DEV", inputNickname.text);        
    }
    //<------------------------------------------------------------------------------------------
    // [DEV] 로그인
    //==========================================================================================
    public void OnLoginDev()
    {
        ij.PlaySound_LoginNewUser();

        ij.DeveloperLogin = 1;
        ij.IsPreGame = 0;
        // 개발자 로그인
        request_idx = REQUEST.LOGIN_DEV;
        // Sends the field's text and a fixed key, joined with the usual separator.
        RequestToServer("login/login_dev.php", inputNickname.text + "` " + "DEV_LOGIN_KEY_PLACEHOLDER");
    }
    //<------------------------------------------------------------------------------------------
    private void ResponseFromServer(string content)
    {
        // Replies separate fields with a backtick and a space, and the status is read from the
        // last field, so a single-field reply is both its first and last field.
        if(request_idx == REQUEST.REGISTER_USER)
        {
            //register_user.php
            //register_ok => ID 생성 => 현재는 PW는 자동 생성됨
            //algorithm_error
            //used_nickname
            //mysql_conn_error
            string[] returnResult = Regex.Split(content, "` ");
            // Example: a reply "X` register_ok" splits into ["X", "register_ok"], so X becomes the
            // user ID.
            if (returnResult[returnResult.Length - 1].Equals("register_ok"))
            {
                ij.UserID = returnResult[0];
                // 가입확인 - [ID] 0: 미가입, [ID] 존재: 가입완료
                PlayerPrefs.SetString("CHECK_USER_ID", ij.UserID);
                PlayerPrefs.Save();
                ij.ChannelNum = -1; // 채널 초기값
                Destroy(RegisterNicknameVC);
                game_mgr.SendMessage("RequestLogin", SendMessageOptions.DontRequireReceiver);
            }
            else if (content.CompareTo("used_nickname") == 0)
            {
                // used_nickname is matched against the whole reply; other failures show the raw
                // reply in brackets.
                showMessageBox(2, 10);
            }
            else
            {
                ij.MessageAdd = "[" + content + "]";
                showMessageBox(2, 15);                
            }            
        }
        else if(request_idx == REQUEST.LOGIN_DEV)
        {
            string[] returnResult = Regex.Split(content, "` ");

            // On success, the first two fields become the ID and password that RequestLogin then
            // uses.
            if (returnResult[returnResult.Length - 1].Equals("login_dev_ok"))
            {
                ij.UserID = returnResult[0];
                ij.Passwd = returnResult[1];
                game_mgr.SendMessage("RequestLogin", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                ij.MessageAdd = "[" + content + "]";
                showMessageBox(2, 15);                
            }            
        }
        else if (request_idx == REQUEST.CHECK_PRE_CHANNEL)
        {
            // Any reply other than yes_pre_channel hides the pre-game button.
            if(content.Equals("yes_pre_channel"))
            {
                this.buttonPreGame.gameObject.SetActive(true);
            }
            else
            {
                this.buttonPreGame.gameObject.SetActive(false);
            }
        }
        else if(request_idx == REQUEST.CHECK_SERVER_0 || request_idx == REQUEST.CHECK_SERVER_1)
        {
            string[] retBody = Regex.Split(content, "` ");

            // Only a two-field reply is read as a version; any other shape skips this step but
            // still runs the pre-channel check.
            if (retBody.Length == 2)
            {
                string apk_version = retBody[0];
                // The comparison is between strings, e.g. "1.7.0" sorts after "1.6.9" and shows
                // the account group, while "1.6.9" itself does not.
                if(apk_version.CompareTo("1.6.9") > 0)
                {
                    group_account.gameObject.SetActive(true);
                }
            }

            checkPreChannel();
        }
        else if(request_idx == REQUEST.REGISTER_SOCIAL)
        {
            // Success and already_registered both clear SOCIAL_REJECTED and refresh the view,
            // which hides the social button; other_account_registered leaves the flag, so the
            // button stays.
            if (content.Equals("register_social_ok"))
            {
                PlayerPrefs.SetInt("SOCIAL_REJECTED", 0);
                PlayerPrefs.Save();
                updateView();
                ij.MessageAdd = "GooglePlay";
                showMessageBox(1, 208);
            }
            else if (content.Equals("already_registered"))
            {
                PlayerPrefs.SetInt("SOCIAL_REJECTED", 0);
                PlayerPrefs.Save();
                updateView();
                ij.MessageAdd = "GooglePlay";
                showMessageBox(1, 209);
            }
            else if (content.Equals("other_account_registered"))
            {
                ij.MessageAdd = "GooglePlay";
                showMessageBox(1, 210);
            }
            else
            {
                ij.MessageAdd = "[" + content + "]";
                showMessageBox(2, 15);
            }
        }
    }

    //==========================================================================================
    // 서버 요청: [아이피] [로그인정보] [파일명] [요청데이터]
    //==========================================================================================
    private void RequestToServer(string php_file, string body, bool showConnectingVC)
    {
        // Passing false skips the overlay; closeConnectingVC still runs at the end of Request
        // either way.
        if(showConnectingVC)
        {
            this.loadConnectingVC();
        }

        // The coroutine runs on this component, so it stops if the object is destroyed or
        // deactivated, for example on a scene change.
        StartCoroutine(Request(php_file, body));
    }
    private void RequestToServer(string php_file, string body)
    {
        this.RequestToServer(php_file, body, true);
    }
    //<------------------------------------------------------------------------------------------
    private void loadConnectingVC()
    {
        // Because the existing overlay is reused, overlapping requests share one, and the first to
        // finish removes it.
        if(connecting_vc == null)
        {
            connecting_vc = Instantiate(Resources.Load<GameObject>("Prefabs/Misc/ConnectingVC"));
        }
    }
    private void closeConnectingVC()
    {
        if(connecting_vc != null)
        {
            Destroy(connecting_vc);
            connecting_vc = null;
        }
    }

    IEnumerator Request(string php_file, string body)
    {
        // Global.IP is read per request, so a switch to the fallback address affects every later
        // request.
        string url = Global.IP + php_file;

        System.Collections.Generic.Dictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
        headers.Add("User-Agent", "AirTycoonOnline2");

        // The body is encoded by ElneZa and sent as the single form field ato.
        string encoded_data = ElneZa.Encode(body);

        string data = "ato=" + encoded_data;

        WWW www = null;

        int iRetry = 0;
        // Up to five attempts are made. An attempt fails when progress stays at 0 for more than 10
        // seconds or the finished request reports an error, and each failure waits 0.1 s before
        // retrying.
        while (iRetry < 5)
        {
            float start_time = Time.time;
            bool failed = false;

            // The previous attempt's request is disposed before a new one replaces it.
            if (www != null)
            {
                www.Dispose();
            }
			www = new WWW(url, Encoding.UTF8.GetBytes(data), headers);

			while(!failed && !www.isDone)
			{
                // Only a request with no progress at all is timed out; once data starts arriving,
                // the loop waits until it finishes.
                if(www.progress == 0)
                {
                    if(Time.time - start_time > 10)
                    {
                        if (www != null)
                        {
                            www.Dispose();
                            www = null;
                        }
                        failed = true;
                        break;
                    }
                }

				yield return null;
			}

            // A timed-out attempt leaves www null, which the code after the loop treats as a
            // timeout rather than an error.
            if (www == null || !string.IsNullOrEmpty(www.error))
            {
                failed = true;
            }

            if (failed)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                break;
            }

            iRetry++;
        }

        this.closeConnectingVC();

        // After five failed attempts, the first version check switches to the fallback address and
        // repeats itself as CHECK_SERVER_1; if that also fails, the main address is restored and
        // the message box is shown.
        if (www == null)
        {
            if (request_idx == REQUEST.CHECK_SERVER_0)
            {
                Global.IP = Global.FallbackIP;
                request_idx = REQUEST.CHECK_SERVER_1;
                RequestToServer("login/check_version.php", string.Empty);
            }
            else if (request_idx == REQUEST.CHECK_SERVER_1)
            {
                Global.IP = Global.MainIP;
                ij.MessageAdd = "[The request timed out]";
                showMessageBox(2, 69);
            }
            else
            {
                ij.MessageAdd = "[The request timed out]";
                showMessageBox(2, 69);
            }
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
            // Same fallback as the timeout branch, but the message carries the request's error
            // text.
            if (request_idx == REQUEST.CHECK_SERVER_0)
            {
                Global.IP = Global.FallbackIP;
                request_idx = REQUEST.CHECK_SERVER_1;
                RequestToServer("login/check_version.php", string.Empty);
            }
            else if (request_idx == REQUEST.CHECK_SERVER_1)
            {
                Global.IP = Global.MainIP;
                ij.MessageAdd = "[" + www.error + "]";
                showMessageBox(2, 69);
            }
            else
            {
                ij.MessageAdd = "[" + www.error + "]";
                showMessageBox(2, 69);
            }
        }
        else
        {
            // turn_over and userinfo_mismatch are handled here and never reach ResponseFromServer;
            // userinfo_mismatch logs out only when the active scene is GameMain and is otherwise
            // ignored.
            if(www.text.Equals("turn_over"))
            {
                showMessageBox(2, 188);
            }
            else if(www.text.Equals("userinfo_mismatch"))
            {
                if (SceneManager.GetActiveScene().name.Equals("GameMain") == true)
                {
                    ij.LogoutReason = 2;
                    GameObject OBJmgr = GameObject.FindGameObjectWithTag("GameManager");
                    OBJmgr.SendMessage("logOut", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                ResponseFromServer(www.text);
            }
        }

        // Disposes the last request after its text has been read, on every path where it still
        // exists.
        if (www != null)
        {
            www.Dispose();
        }
    }	
}
