/*
 * Overlay window that shows the message string passed in its options.
 */
using TMPro;
using UnityEngine;
using static Data;

public class OverlayMessageWindowOptions : ClosableWindowOptions
{
  public string message;
}

public class OverlayMessageWindowCtrl : ClosableWindowCtrl
{
  public static OverlayMessageWindowCtrl instance;
  public TextMeshProUGUI MessageText;

  public override void SetOptions(ClosableWindowOptions options)
  {
    base.SetOptions(options);
    _SetOptions(options as OverlayMessageWindowOptions);
  }

  private void _SetOptions(OverlayMessageWindowOptions options)
  {
    // The static instance is set only after the base options are applied, in the same step that
    // writes the text.
    instance = this;
    MessageText.text = options.message;
  }
}
