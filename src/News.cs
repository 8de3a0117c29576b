using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// The news of the turn, shown after a turn over.
/// </summary>
public class News : BaseObject
{
	public Text textNews;

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.iNewsVC = this;
	}

	void Start()
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < ij.NewsNum; i++)
		{
			Global.news news = ij.News[i];
			text.AppendLine(string.Format("{0}.{1} {2}", 1960 + news.turn / 12, news.turn % 12 + 1, news.arg_str));
		}
		textNews.text = text.ToString();
	}

	/// <summary>
	/// Closes the news; they are not shown again this turn.
	/// </summary>
	public void OnTouchBack()
	{
		PlayerPrefs.SetInt("NEWS_TURN", ij.TurnNum);

		Destroy(gameObject);
	}
}
