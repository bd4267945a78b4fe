/*
 * Fills one leaderboard row from a position, a nickname and an XP score. Rows alternate background
 * colors, and the top three positions get a colored badge.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardItemCtrl : MonoBehaviour
{
  public Image BG;
  public TextMeshProUGUI PositionText;
  public Image PositionBG;
  public TextMeshProUGUI NickNameText;
  public TextMeshProUGUI ScoreText;
  public TextMeshProUGUI XPCountText;
  public RawImage ProfileImage;
  public Color[] ComponentColorVariations;
  public Color[] PositionBGColors;

  public bool bgColorStatic;

  public void SetData (int position, string nickName, int score) {
    // Even and odd positions pick alternate colors. For example, position 2 gives index 0 and
    // position 3 gives index 1.
    int colorIndex = position % 2;
    if ( ! bgColorStatic)
      BG.color = ComponentColorVariations[colorIndex];
    PositionText.text = position.ToString();
    // Positions 1 to 3 map to PositionBGColors[0..2], so position must be at least 1 here. Zero or
    // less would index below the array.
    if (position <= 3) {
      PositionBG.color = PositionBGColors[position-1];
      PositionBG.gameObject.SetActive(true);
    }
    else
      PositionBG.gameObject.SetActive(false);
    NickNameText.text = nickName;
    // The score column shows the rank derived from XP, and the XP column shows the raw score.
    ScoreText.text = Items.instance.GetPlayerRankFromXP(score).ToString();
    XPCountText.text = score.ToString();
  }
}
