/*
 * Profile window that shows the player's rank and lets them change the nickname kept in
 * LocalStore.
 */
using TMPro;
using UnityEngine;

public class ProfileWindowCtrl : ClosableWindowCtrl
{
  public static ProfileWindowCtrl instance;

  public TextMeshProUGUI RankText;
  public TMP_InputField NicknameInputField;

  public override void SetOptions(ClosableWindowOptions options)
  {
    instance = this;
    base.SetOptions(options);
    RankText.text = "RANK " + LocalStore.instance.currentRank.ToString();
    NicknameInputField.text = LocalStore.instance.nickname;
  }

  public override void Close()
  {
    base.Close();
  }

  public void OnClickOKButton()
  {
    // Empty or null input is ignored and the window stays open; otherwise the nickname is saved, a
    // nickname_change analytics event is sent, and the home-button handler runs.
    string text = NicknameInputField.text;
    if (string.IsNullOrEmpty(text))
    {
      return;
    }
    LocalStore.instance.nickname = text;
    AnalyticsController.instance.Track("nickname_change");
    OnClickHomeButton();
  }
}
