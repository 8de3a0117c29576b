using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loading overlay with the progress of the login data download.
/// </summary>
public class LoadingVC : MonoBehaviour
{
	public Slider progressBar;
	public Text textProgress;

	void initProgress()
	{
		setProgress(0.0f);
	}

	void setProgress(float progress)
	{
		progressBar.value = progress;
		textProgress.text = string.Format("{0}%", (int)(progress * 100));
	}
}
