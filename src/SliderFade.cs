using UnityEngine;

/// <summary>
/// Requiring an Animator means GetComponent in Start finds one; "FadeIn" and "FadeOut" must match
/// controller trigger names.
/// </summary>
[RequireComponent(typeof(Animator))]
public class SliderFade : MonoBehaviour
{
	// Animator reference
	private Animator animator;
	
	
	// Called at the start of the game
	void Start () {
		// Find and cache the animator component
		animator = GetComponent<Animator>();
	}
	
	// Called when the pointer goes down
	public void OnPointDown()
	{
		// Fade In the slider
		animator.SetTrigger("FadeIn");
	}
	
	// Called when the pointer goes up
	public void OnPointUp()
	{
		// Fade Out the slider
		animator.SetTrigger("FadeOut");
	}
}
