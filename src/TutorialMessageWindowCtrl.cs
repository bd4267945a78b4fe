/*
 * A tutorial message window whose close is animated. Close only fires the "hide" trigger, and the
 * window actually closes when the animation's end event calls OnAnimationEndEvent.
 */
using TMPro;
using UnityEngine;

public class TutorialMessageWindowOptions : ClosableWindowOptions
{
    public string message;
}

public class TutorialMessageWindowCtrl : ClosableWindowCtrl
{
    public static TutorialMessageWindowCtrl instance;

    public Animator Animator;
    public TextMeshProUGUI MessageText;

    public override void SetOptions(ClosableWindowOptions options)
    {
        base.SetOptions(options);

        // The options must be TutorialMessageWindowOptions. The static instance is registered as
        // they are applied.
        _SetOptions(options as TutorialMessageWindowOptions);
    }

    void _SetOptions(TutorialMessageWindowOptions options)
    {
        instance = this;

        MessageText.text = options.message;
    }

    public override void Close()
    {
        Animator.SetTrigger("hide");
    }

    /// <summary>
    /// Called by the animation once the hide clip ends. It runs the base close that Close
    /// postponed.
    /// </summary>
    public void OnAnimationEndEvent()
    {
        base.Close();
    }
}
