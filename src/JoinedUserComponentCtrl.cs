/*
 * Shows one joined player's name. Setting a name always resets the ready label to hidden.
 */
using UnityEngine;
using TMPro;

public class JoinedUserComponentCtrl : MonoBehaviour
{
  public TextMeshProUGUI NameText;
  public GameObject ReadyLabel;

  public void SetName(string name) {
    NameText.text = name;
    SetReady(false);
  }

  public void SetReady(bool isReady) {
    if (ReadyLabel != null)
      ReadyLabel.SetActive(isReady);
  }
}
