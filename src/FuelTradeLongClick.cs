/*
 * Turns a held press on one of the configured buttons into repeated plus or minus steps on the
 * FuelTradeVC of the same GameObject. Each frame, Update runs LongClickChecker, which finds the
 * held button by comparing it with the EventSystem's selected object. On the first frame of a hold
 * it starts LongClickDelay, and once that delay ends it sets long_click. LateUpdate then starts
 * the LongClick coroutine, which sends messages at a shrinking interval until long_click drops.
 * Releasing the touch or the mouse clears every flag and stops both coroutines.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class FuelTradeLongClick : MonoBehaviour
{
    private FuelTradeVC tradefuel_vc;

    /// <summary>
    /// Order matters: LongClick sends OnTouchMinus for indices 0 and 2 and OnTouchPlus for 1 and 3,
    /// and ignores any others.
    /// </summary>
    public Button[] longClickButton;
    /// <summary>
    /// Index of the button whose delay started, handed to LongClick; reset to -1 on release.
    /// </summary>
    private int btn_index = -1;

    /// <summary>
    /// One flag per button, sized in Start; btnEntered flips it, and a button repeats only while
    /// its flag is true.
    /// </summary>
    private bool[] entered;
    private bool long_click;
    private bool isRoutine;
    public bool first_delay;
    private bool delaying;

    /// <summary>
    /// Seconds held before repeating starts. The first wait is init_speed plus speed_change, 0.14
    /// s, then 0.13 s, and so on; after about fifteen steps the wait is clamped to 0.
    /// </summary>
    private float delay_time       = 0.3f;
    private float init_speed       = 0.15f;
    private float speed_change     = -0.01f;
    private float now_speed;

    Coroutine delay_routine;
    Coroutine longclick_routine;

    /// <summary>
    /// Last held button, reselected when a second touch appears.
    /// </summary>
    GameObject first_obj;


    // Use this for initialization
    void Start()
    {
        entered = new bool[longClickButton.Length];
        // The message target must sit on the same GameObject.
        tradefuel_vc = gameObject.GetComponent<FuelTradeVC>();
    }
    
    void Update()
    {
        LongClickChecker();
    }

    void LateUpdate()
    {
        // isRoutine keeps a second LongClick from starting while one runs; LateUpdate sees the
        // long_click set in this frame's Update.
        if (long_click && !isRoutine)
        {
            // Started by name so that the StopCoroutine("LongClick") on release can stop it.
            longclick_routine = StartCoroutine("LongClick", btn_index);
        }
    }

    public void btnEntered(int i)
    {
        // A toggle, not a set, so two calls for the same button cancel out.
        if (entered[i] == false)
            entered[i] = true;
        else
            entered[i] = false;
    }

    public void LongClickChecker()
    {
        // With several touches, the first button is kept selected and the frame is skipped, so a
        // second finger neither changes the target nor ends the hold.
        if(Input.touchCount > 1)
        {
            EventSystem.current.SetSelectedGameObject(first_obj);
            return;
        }
            
        
        if( (Input.touchCount > 0 &&
            Input.GetTouch(0).phase == TouchPhase.Ended ) ||
            Input.GetMouseButtonUp(0) )
        {
            EventSystem.current.SetSelectedGameObject(null);

            first_delay = false;
            delaying = false;
            isRoutine = false;
            btn_index = -1;

            if (delay_routine != null)
            {
                StopCoroutine("LongClickDelay");
                delay_routine = null;
            }

            if (longclick_routine != null)
            {
                StopCoroutine("LongClick");
                longclick_routine = null;
            }
        }
        
        // Only a stationary first touch counts as holding; a moving finger clears long_click.
        if( ( Input.touchCount > 0 &&
            Input.GetTouch(0).phase == TouchPhase.Stationary ) ||
            Input.GetMouseButton(0))
        {
            for (int i = 0; i < longClickButton.Length; ++i)
            {
                if (longClickButton[i].gameObject == EventSystem.current.currentSelectedGameObject)
                {
                    first_obj = longClickButton[i].gameObject;

                    if (entered[i])
                    {
                        // First frame of a hold: record the button and start the delay once;
                        // delaying stops a restart on later frames.
                        if(!first_delay && !delaying)
                        {
                            btn_index = i;
                            delay_routine = StartCoroutine("LongClickDelay");
                            return;
                        }
                        else if (first_delay)
                        {
                            // Returning keeps later buttons in the loop from clearing the flag.
                            long_click = true;
                            return;
                        }
                    }
                    else
                        long_click = false;
                }
                else
                    long_click = false;
            }
        }
        else
            long_click = false;
    }

    IEnumerator LongClickDelay()
    {
        delaying = true;
        yield return new WaitForSeconds(delay_time);
        first_delay = true;
        delaying = false;
        // Resetting the speed here makes every new hold start slow again.
        now_speed = init_speed;
    }

    IEnumerator LongClick(int index)
    {
        isRoutine = true;

        // long_click is read again after each wait; once it is false the loop ends and isRoutine
        // lets a later hold start a new routine.
        while (long_click)
        {
            now_speed += speed_change;

            if (now_speed <= 0)
                now_speed = 0;

            yield return new WaitForSeconds(now_speed);

            int repeat_cnt = 0;

            repeat_cnt = 1;

            for (int i = 0; i < repeat_cnt; ++i)
            {
                switch (index)
                {
                case 0:
                    // The argument is index/2: 0 for buttons 0 and 1, 1 for buttons 2 and 3.
                    tradefuel_vc.SendMessage("OnTouchMinus", index/2);
                    break;
                case 1:
                    tradefuel_vc.SendMessage("OnTouchPlus", index/2);
                    break;
                case 2:
                    tradefuel_vc.SendMessage("OnTouchMinus", index/2);
                    break;
                case 3:
                    tradefuel_vc.SendMessage("OnTouchPlus", index/2);
                    break;
                default:
                    break;
                }
            }
        }

        isRoutine = false;
    }

    public void OnTouchDebug()
    {
        Debug.Log("#################");
        Debug.Log(" ");
        
        string entered_text = string.Empty;

        for (int i = 0; i < entered.Length; ++i)
        {
            if(entered[i] == true)
                entered_text += "1 ";
            else
                entered_text += "0 ";
        }
        Debug.Log("entered = " + entered_text);
        Debug.Log("first_deley = " + first_delay);
        Debug.Log("delaying = " + delaying);

        Debug.Log(" ");
        Debug.Log("#################");
    }

}
