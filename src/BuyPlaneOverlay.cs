/*
 * Shows a purchase overlay for the plane at gl.BuyPlaneIdx: Awake sets localized labels once and
 * blocks closing during the tutorial, and OnEnable refreshes name and dimensions each time the
 * overlay is shown, so the index must be set before enabling it.
 */
using UnityEngine;
using UnityEngine.UI;
using Etc.Classes.Lang;

public class BuyPlaneOverlay : MonoBehaviour
{
	public Text textPlaneName;    // 飛行機名
	public Text textLength;       // 全長
	public Text textLengthValue;  // 全長の値
	public Text textHeight;       // 飛行機の高さ
	public Text textHeightValue;  // 飛行機の高さの値
	public Text textWingSpan;     // 飛行機の翼幅
	public Text textWingSpanValue;// 飛行機の翼幅の値
	public Text textNext;		  // 「詳細設定へ」
	public Button buttonNext;     // 「詳細設定へ」ボタン
	public Button buttonClose;    // 「閉じる」ボタン
	
	// グローバル変数
	private Global gl;

	/// <summary>
	/// MonoBehaviorAPI リセット.
	/// </summary>
	void Awake()
	{
		// Awake runs before the first OnEnable, so gl is ready when OnEnable reads it.
		gl = SceneLoader.gl;

		Lang lang = new Lang("language", "buy_plane_"+gl.Language.ToString());

		// 言語テキストを表示する
		textLength.text  = lang.getString("length");
		textHeight.text  = lang.getString("height");
		textWingSpan.text= lang.getString("wing_span");
		textNext.text    = lang.getString("next");
		
		// チュートリアルの場合
		if(gl.TutorialOn == true)
			SetGui.SetButtonDisable(buttonClose);

	}

	/// <summary>
	/// MonoBehaviorAPI 有効化.
	/// </summary>
	void OnEnable()
	{
		// ステータスパネルの値を表示する
		textPlaneName.text			= gl.PlaneInfo[gl.BuyPlaneIdx].name;
		// Values use default number formatting with a fixed metre suffix.
		textLengthValue.text		= gl.PlaneInfo[gl.BuyPlaneIdx].length+"m";
		textHeightValue.text		= gl.PlaneInfo[gl.BuyPlaneIdx].height+"m";
		textWingSpanValue.text		= gl.PlaneInfo[gl.BuyPlaneIdx].wing_span+"m";
	}

}
