/*
 * Reads a user id from the input field. Empty input is ignored, and a non-empty id is packed into
 * a JSON object under the key "uid".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoginWindowCtrl : ClosableWindowCtrl
{
  //==PUBLIC FIELDS==
  public static LoginWindowCtrl instance;
  public TMP_InputField UserNameInputField;
  //==PUBLIC MEMBERS==
  public override void SetOptions (ClosableWindowOptions options) {
    instance = this;
    base.SetOptions(options);
  }

  public override void Close() {
    base.Close();
  }

  //Button Events
  public void OnClickLoginButton() {
    string uid = UserNameInputField.text;
    if (string.IsNullOrEmpty(uid)) {
      return;
    }
    JSONObject data = new JSONObject();
    data.AddField("uid",uid);
  }
}
