// Working replacement of EZ GUI's controls (AutoSpriteControlBase, UIButton, UIStateToggleBtn, UISlider, UITextField), written from the game's calls.
using System.Reflection;
using UnityEngine;

public interface IUIObject { object Data { get; set; } GameObject gameObject { get; } }
public interface IUIListObject : IUIObject { }
public interface IKeyFocusable { string Content { get; } }
public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, TAP, RELEASE }
	public INPUT_EVENT evt;
	public bool isTap;
}

public abstract class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	public string text = "";                      // the inspector text, shown when the label is made
	public MonoBehaviour scriptWithMethodToInvoke;  // the inspector target of a press
	public string methodToInvoke = "";
	public object Data { get; set; }
	EZValueChangedDelegate changeDelegate;

	// The label: a SpriteText on this object or on a direct child, made at the first write when missing.
	SpriteText Label()
	{
		SpriteText st = GetComponent<SpriteText>();
		for (int i = 0; st == null && i < transform.childCount; i++)
			st = transform.GetChild(i).GetComponent<SpriteText>();
		return st;
	}

	public SpriteText spriteText
	{
		get
		{
			SpriteText st = Label();
			if (st != null) return st;
			GameObject label = new GameObject("text");
			label.transform.parent = transform;
			st = label.AddComponent<SpriteText>();
			st.Text = text;
			return st;
		}
	}

	public string Text { get { SpriteText st = Label(); return st == null ? text : st.Text; } set { spriteText.Text = value; } }
	public void AddValueChangedDelegate(EZValueChangedDelegate d) { changeDelegate += d; }
	public void RemoveValueChangedDelegate(EZValueChangedDelegate d) { changeDelegate -= d; }

	public void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) Press();
	}

	// Host: a tap. Runs the value-changed delegates, then the target script's method by name.
	public virtual void Press()
	{
		if (changeDelegate != null) changeDelegate(this);
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
		MethodInfo m = scriptWithMethodToInvoke.GetType().GetMethod(methodToInvoke,
			BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (m == null) Debug.Log("EZ GUI: no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
		else m.Invoke(scriptWithMethodToInvoke, BindingFlags.DoNotWrapExceptions, null, null, null);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED, FOCUS, HIGHLIGHTED }
	public CONTROL_STATE controlState;
	/// <summary>
	/// This only stores the state, unlike EZ GUI's button, which also changes its look to match.
	/// </summary>
	public void SetControlState(CONTROL_STATE s) { controlState = s; }
	public override void Press() { if (controlState != CONTROL_STATE.DISABLED) base.Press(); }
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public int stateCount = 2;
	public string[] stateLabels = new string[4];
	int state;
	public int StateNum { get { return state; } }

	public void SetToggleState(int s)
	{
		state = s;
		if (s < stateLabels.Length && stateLabels[s] != null) Text = stateLabels[s];
	}
	public void SetState(int s) { SetToggleState(s); }
	public void SetStateLabel(int s, string label) { stateLabels[s] = label; if (s == state) Text = label; }
	public override void Press() { SetToggleState((state + 1) % stateCount); base.Press(); }
}

public class UISlider : AutoSpriteControlBase
{
	float value;
	public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }  // 0..1; the host sets it, then Press() reports the change
}

public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
	public delegate void FocusDelegate(UITextField field);
	public bool customKeyboard, hideInput, resetUponLoading;
	FocusDelegate focusDelegate;
	EZKeyboardCommitDelegate commitDelegate;

	public string Content { get { return Text; } }
	public void AddFocusDelegate(FocusDelegate d) { focusDelegate += d; }
	public void RemoveFocusDelegate(FocusDelegate d) { focusDelegate -= d; }
	public void AddCommitDelegate(EZKeyboardCommitDelegate d) { commitDelegate += d; }
	public void RemoveCommitDelegate(EZKeyboardCommitDelegate d) { commitDelegate -= d; }
	public void SetCommitDelegate(EZKeyboardCommitDelegate d) { commitDelegate = d; }
	public bool HasFocus() { return ReferenceEquals(UIManager.instance.FocusObject, this); }

	internal void GotFocus() { if (focusDelegate != null) focusDelegate(this); }

	// Host: a tap gives the field the keyboard focus (its focus delegates run).
	public override void Press()
	{
		UIManager.instance.FocusObject = this;
		base.Press();
	}

	// Host: type the text and commit it (the keyboard closes, the focus goes).
	public void Type(string s)
	{
		Text = s;
		if (commitDelegate != null) commitDelegate(this);
		if (HasFocus()) UIManager.instance.FocusObject = null;
	}
}
