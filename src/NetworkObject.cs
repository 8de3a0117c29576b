/*
 * Base class that posts a request to a server address and hands the reply to overridable hooks.
 * RequestToServer optionally shows a connecting overlay and starts the Request coroutine. That
 * coroutine retries up to five times, closes the overlay and filters two special replies. It then
 * calls ResponseFromServer or ResponseErrorFromServer.
 */
using System.Collections;
using System.Collections.Generic;
using GalroVo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Network object is using for connecting server by http request.
/// </summary>
public class NetworkObject : BaseObject
{
    GameObject connecting_vc;

    protected float www_timeout = 10.0f;

    public NetworkObject()
    {
    }

    protected void RequestToServer(string php_file, string body, bool showConnectingVC)
    {
        if (showConnectingVC)
        {
            loadConnectingVC();
        }
        StartCoroutine(Request(php_file, body));
    }

    protected void RequestToServer(string php_file, string body)
    {
        RequestToServer(php_file, body, true);
    }

    protected virtual void ResponseFromServer(string content)
    {
    }

    protected virtual void ResponseErrorFromServer(string error)
    {
        // The default error path puts the message in brackets into ij.MessageAdd before showing
        // message box 2, 69; subclasses may override it.
        ij.MessageAdd = string.Format("[{0}]", error);
        showMessageBox(2, 69);
    }

    void loadConnectingVC()
    {
        // One overlay per object: overlapping requests reuse it, and the first to finish destroys
        // it.
        if (connecting_vc == null)
        {
            GameObject original = Resources.Load<GameObject>("Prefabs/Misc/ConnectingVC");
            connecting_vc = GameObject.Instantiate(original);
        }
    }

    void closeConnectingVC()
    {
        if (connecting_vc != null)
        {
            Destroy(connecting_vc);
            connecting_vc = null;
        }
    }

    IEnumerator Request(string php_file, string body)
    {
        string url = Global.IP + php_file;

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
        headers.Add("User-Agent", "AirTycoonOnline2");

        // The body is encoded by ElneZa.Encode and sent as the single form field ato.
        string encoded_data = ElneZa.Encode(body);
        string data = "ato=" + encoded_data;

        WWW www = null;
        // Up to five attempts, waiting 0.1 seconds after each failure. After a failed last
        // attempt, www is null on timeout or still holds its error.
        for (int i = 0; i < 5; i++)
        {
            float start_time = Time.time;
            bool failed = false;

            if (www != null)
            {
                www.Dispose();
            }
            www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(data), headers);
            while (!(failed || www.isDone))
            {
                // The timeout fires only while progress is still 0, so a transfer that has started
                // can run past www_timeout.
                if (www.progress == 0f && Time.time - start_time > www_timeout)
                {
                    if (www != null)
                    {
                        www.Dispose();
                        www = null;
                    }
                    failed = true;
                    break;
                }

                yield return null;
            }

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
        }

        closeConnectingVC();

        if (www == null)
        {
            ResponseErrorFromServer("The request timed out");
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
            ResponseErrorFromServer(www.error);
        }
        else
        {
            string txt = www.text;

            // turn_over and userinfo_mismatch are handled here and never reach ResponseFromServer.
            // The mismatch case acts only in the GameMain scene, where it sets LogoutReason to 2
            // and sends logOut to the GameManager-tagged object.
            if (txt.Equals("turn_over"))
            {
                showMessageBox(2, 188);
            }
            else if (txt.Equals("userinfo_mismatch"))
            {
                if (SceneManager.GetActiveScene().name.Equals("GameMain"))
                {
                    ij.LogoutReason = 2;
                    GameObject go = GameObject.FindGameObjectWithTag("GameManager");
                    go.SendMessage("logOut", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                ResponseFromServer(txt);
            }
        }

        if (www != null)
        {
            www.Dispose();
        }
    }
}
