using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A screen: show() opens it and hide() closes it; ShowAnimationEnd and HideAnimationEnd are reached
/// when the open or close (OPEN_TIME seconds) has finished.
/// </summary>
public class BaseUI : MonoBehaviour
{
	private const float OPEN_TIME = 0.3f;

	[HideInInspector]
	public bool isShow;
	[HideInInspector]
	public bool isDelay;

	private Transform cachedTrans;
	private Action showComplete;
	private Action hideComplete;

	public Transform trans
	{
		get { return cachedTrans ?? (cachedTrans = transform); }
	}

	public virtual void show(Action showCompleteEvent = null, object data = null)
	{
		isShow = true;
		showComplete = showCompleteEvent;
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(afterOpen(true));
	}

	public virtual void hide(Action hideCompleteEvent = null)
	{
		isShow = false;
		hideComplete = hideCompleteEvent;
		if (!gameObject.activeInHierarchy)
		{
			HideAnimationEnd();
			return;
		}
		StopAllCoroutines();
		StartCoroutine(afterOpen(false));
	}

	private IEnumerator afterOpen(bool opening)
	{
		yield return new WaitForSeconds(OPEN_TIME);
		if (opening) ShowAnimationEnd();
		else HideAnimationEnd();
	}

	public virtual void ShowAnimationEnd()
	{
		Action done = showComplete;
		showComplete = null;
		if (done != null) done();
	}

	public virtual void HideAnimationEnd()
	{
		gameObject.SetActive(false);
		Action done = hideComplete;
		hideComplete = null;
		if (done != null) done();
	}

	public virtual void onBack()
	{
	}

	/// <summary>Plays the open again, for trying the animation by hand.</summary>
	public void testShowAnim()
	{
		show();
	}
}
