// Stand-in for the iTween plug-in: RotateTo turns a GameObject's rotation to the given angles over the given time
// (linear, in real time, advanced by the frame loop as iTween's own component would be), then sends its
// "oncomplete" message to "oncompletetarget" (the object itself by default). Stop ends the object's tweens.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from;
    Vector3 to;
    float duration;
    float elapsed;
    string oncomplete;
    GameObject oncompletetarget;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = target.transform.localEulerAngles;
        tween.to = (Vector3)args["rotation"];
        tween.duration = args.ContainsKey("time") ? (float)args["time"] : 1f;
        tween.oncomplete = args["oncomplete"] as string;
        tween.oncompletetarget = args["oncompletetarget"] as GameObject ?? target;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            Destroy(tween);
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        transform.localEulerAngles = Vector3.Lerp(from, to, duration > 0f ? elapsed / duration : 1f);
        if (elapsed >= duration)
        {
            Destroy(this);
            if (oncomplete != null)
            {
                oncompletetarget.SendMessage(oncomplete, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
