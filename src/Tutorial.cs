using UnityEngine;

/// <summary>
/// The tutorial: one panel per step, the current step is ij.TutorialIdx.
/// </summary>
public class Tutorial : BaseObject
{
	public GameObject[] step;

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.tutorialMgr = this;
	}

	void Start()
	{
		updateStep();
	}

	public void Next()
	{
		ij.TutorialIdx++;
		updateStep();
	}

	void updateStep()
	{
		for (int i = 0; i < step.Length; i++)
		{
			step[i].SetActive(ij.TutorialOn && i == ij.TutorialIdx);
		}
	}
}
