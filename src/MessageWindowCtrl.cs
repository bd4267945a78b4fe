/*
 * Shows a message and, when time is positive, closes itself after that many seconds of real time.
 * StopAllCoroutines runs first so a reused window never closes early on an older timer.
 */
using UnityEngine;
using TMPro;

public class MessageWindowOptions : ClosableWindowOptions
{
  public string message;
  public float time;
}

public class MessageWindowCtrl : ClosableWindowCtrl
{
  //==PUBLIC FIELDS==
  public static MessageWindowCtrl instance;
  public TextMeshProUGUI MessageText;
  //==PUBLIC MEMBERS==
  void Awake () {
    instance = this;
  }
  public override void SetOptions (ClosableWindowOptions options) {
    base.SetOptions(options);
    // Options must be MessageWindowOptions, because the cast yields null otherwise and _SetOptions
    // reads from it.
    _SetOptions(options as MessageWindowOptions);
  }
  private void _SetOptions(MessageWindowOptions options) {
    MessageText.text = options.message;
    StopAllCoroutines();
    // A zero or negative time keeps the message open until the close button is pressed.
    if (options.time > 0)
      StartCoroutine(_CloseInTime(options.time));
  }

  private System.Collections.IEnumerator _CloseInTime(float time) {
    yield return StartCoroutine(Utils.WaitForRealTime(time));
    Close();
  }
  //Button Events
  public void OnClickCloseButton() {
    // Stopping the timer first keeps it from calling Close again later.
    StopAllCoroutines();
    Close();
  }
}
