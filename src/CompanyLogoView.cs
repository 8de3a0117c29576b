/*
 * Plays a startup logo sequence as a chain of DOTween OnComplete callbacks, so each step starts
 * only after the previous tween ends. The background tweens to white and the logo fades in. The
 * Title scene then loads additively while the logo stays up. After loading, music starts through
 * SceneLoader.gl, the logo and background fade out in turn, and the object deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// Company logo view.
/// </summary>
public class CompanyLogoView : MonoBehaviour
{
    public CanvasGroup group;
    public Image Background;
    public Image CompanyLogo;
    AsyncOperation sync;

    Color bg_color;
    float logo_alpha;

    float fade_time = 0.5f;
    
    
    void Start()
    {
        startLogoAnimation();

    }

    void Update()
    {
        if(sync != null)
        {
            Debug.Log(sync.progress);
        }
    }

    #region Logo Animation

    void startLogoAnimation()
    {
        Background.DOColor(Color.white, fade_time).OnComplete(onCompanyLogo);
    }

    void onCompanyLogo()
    {
        CompanyLogo.DOFade(1.0f, fade_time).OnComplete(LoadTitle);
    }

    void LoadTitle()
    {
        // StartCoroutine with a string needs the name to match LoadTitleCoroutine exactly.
        StartCoroutine("LoadTitleCoroutine");
    }

    IEnumerator LoadTitleCoroutine()
    {
        sync = SceneManager.LoadSceneAsync("Title", LoadSceneMode.Additive);
        while (!sync.isDone)
        {
            yield return new WaitForSeconds(0.01f);
        }

        Debug.Log("End Logo Start");

        // SceneLoader.gl must be assigned by the time loading finishes.
        SceneLoader.gl.PlayMusic();

        offCompanyLogo();
    }

    void offCompanyLogo()
    {
        CompanyLogo.DOFade(0.0f, fade_time).OnComplete(offBackground);
    }

    void offBackground()
    {
        Background.DOFade(0.0f, fade_time).OnComplete(endLogoAnimation);
    }

    void endLogoAnimation()
    {
        Debug.Log("END!!!!!");
        this.gameObject.SetActive(false);
    }
    #endregion
}
