/*
 * Each time the object is enabled, copies its own Text component's string into SetText.
 */
using UnityEngine;
using UnityEngine.UI;


public class ResiezeTextFrame : MonoBehaviour
{
    public Text SetText;//실제 글자가 표시되는것

    void OnEnable()
    {
        updateFrame();
    }

    void updateFrame()
    {
        SetText.text = GetComponent<Text>().text;
    }
}
