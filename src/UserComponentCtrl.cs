/*
 * Shows one lobby player slot. A set user shows the nickname in white with a green picture and
 * blinks once. Null shows an animated red "Searching." with a gray picture. SetAsWinner either
 * grays the picture or blinks, turns it green and reveals the optional winner elements.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UserComponentCtrl : MonoBehaviour
{
  //==PUBLIC FIELDS==
  public TextMeshProUGUI NameText;
  public Image ProfilepicComponentImage;
  public GameObject WinnerElements;
  public Animator Animator;
  public Animator NameTextAnimator;
  //==PRIVATE FIELDS==
  private Data.UserData _user;
  //==PUBLIC MEMBERS==

  private void Awake() {
    ProfilepicComponentImage.color = Color.gray;
    if (WinnerElements != null)
      WinnerElements.SetActive(false);
  }

  public void SetUser(Data.UserData user) {
    _user = user;
    if (user != null) {
      // The name animator drives the searching effect, so it is stopped while a real name is shown
      // and restarted for the searching state.
      NameTextAnimator.enabled = false;
      NameText.text = user.nickname;
      NameText.color = Color.white;
      ProfilepicComponentImage.color = Color.green;
      BlinkOnce();
    }
    else {
      NameTextAnimator.enabled = true;
      NameText.text = "Searching.";
      NameText.color = Color.red;
      ProfilepicComponentImage.color = Color.gray;
    }
  }

  public void BlinkOnce() {
    Animator.SetTrigger("blinkonce");
  }

  public void SetAsWinner(bool isTrue) {
    // A loser is only grayed; winner elements already shown are not hidden here.
    if ( ! isTrue){
      ProfilepicComponentImage.color = Color.gray;
      return;
    }
    BlinkOnce();
    ProfilepicComponentImage.color = Color.green;
    if (WinnerElements != null)
      WinnerElements.SetActive(true);
  }
}
