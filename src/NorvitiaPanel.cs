using System;
using UnityEngine;

/// <summary>
/// A panel that slides between the hide and show positions SceneMain keeps for its type. Each type
/// has one slot in SceneMain (CurrentMainPanel, CurrentBarPanel, CurrentExtraBarPanel): showing a
/// panel closes the one that held its slot.
/// </summary>
public abstract class NorvitiaPanel : NorvitiaMonoBehaviour
{
	public enum PANEL_TYPE { MAIN, BAR, EXTRA_BAR }

	public enum PANEL_STATE { SHOWING, HIDING }

	public const float TWEEN_TIME = 0.3f;

	public PANEL_STATE PanelState = PANEL_STATE.HIDING;

	GoTween tween;

	public bool IsActive
	{
		get { return PanelState == PANEL_STATE.SHOWING; }
	}

	public abstract Transform GetPanelTransform();

	public abstract PANEL_TYPE GetPanelType();

	public virtual void OnShow()
	{
	}

	public virtual void OnHide()
	{
	}

	/// <summary>
	/// Shows a hidden panel and hides a showing one. A delay above 0 waits before the slide.
	/// </summary>
	public void Activate(float delay = -1.0f)
	{
		if (PanelState == PANEL_STATE.HIDING)
		{
			Show(delay);
		}
		else
		{
			Hide(delay);
		}
	}

	void Show(float delay)
	{
		NorvitiaPanel other = GetSlot();
		if (other != null && other != this && other.PanelState == PANEL_STATE.SHOWING)
		{
			other.Activate();
		}
		SetSlot(this);

		Transform panel = GetPanelTransform();
		panel.gameObject.SetActive(true);
		panel.SetWithCurrentZ(GetPosition(false));
		TweenTo(GetPosition(true), delay, null);

		PanelState = PANEL_STATE.SHOWING;
		OnShow();
	}

	void Hide(float delay)
	{
		PanelState = PANEL_STATE.HIDING;
		if (GetSlot() == this)
		{
			SetSlot(null);
		}
		OnHide();
		TweenTo(GetPosition(false), delay, OnHidden);
	}

	void OnHidden(AbstractGoTween t)
	{
		// A panel shown again before the slide ended stays active.
		if (PanelState == PANEL_STATE.HIDING)
		{
			GetPanelTransform().gameObject.SetActive(false);
		}
	}

	void TweenTo(Vector3 position, float delay, Action<AbstractGoTween> onComplete)
	{
		// A running slide is dropped, so its end never overrides the new one.
		if (tween != null)
		{
			tween.destroy();
		}

		Transform panel = GetPanelTransform();
		position.z = panel.localPosition.z;
		GoTweenConfig config = new GoTweenConfig().localPosition(position).setDelay(delay > 0 ? delay : 0);
		if (onComplete != null)
		{
			config.onComplete(onComplete);
		}
		tween = Go.to(panel, TWEEN_TIME, config);
	}

	Vector3 GetPosition(bool show)
	{
		switch (GetPanelType())
		{
		case PANEL_TYPE.BAR:
			return show ? SceneMain.POSITION_BAR_PANEL_SHOW : SceneMain.POSITION_BAR_PANEL_HIDE;
		case PANEL_TYPE.EXTRA_BAR:
			return show ? SceneMain.POSITION_EXTRA_BAR_PANEL_SHOW : SceneMain.POSITION_EXTRA_BAR_PANEL_HIDE;
		default:
			return show ? SceneMain.POSITION_MAIN_PANEL_SHOW : SceneMain.POSITION_MAIN_PANEL_HIDE;
		}
	}

	NorvitiaPanel GetSlot()
	{
		switch (GetPanelType())
		{
		case PANEL_TYPE.BAR:
			return SceneMain.Instance.CurrentBarPanel;
		case PANEL_TYPE.EXTRA_BAR:
			return SceneMain.Instance.CurrentExtraBarPanel;
		default:
			return SceneMain.Instance.CurrentMainPanel;
		}
	}

	void SetSlot(NorvitiaPanel panel)
	{
		switch (GetPanelType())
		{
		case PANEL_TYPE.BAR:
			SceneMain.Instance.CurrentBarPanel = panel;
			break;
		case PANEL_TYPE.EXTRA_BAR:
			SceneMain.Instance.CurrentExtraBarPanel = panel;
			break;
		default:
			SceneMain.Instance.CurrentMainPanel = panel;
			break;
		}
	}
}
