/*
 * Shows one coloured log message and destroys its own game object when Remove is called.
 */
using UnityEngine;
using TMPro;

public class MessageLogItemCtrl : MonoBehaviour
{
    #region PUBLIC_VARIABLES
    public TextMeshProUGUI Text;
    #endregion

    #region PUBLIC_METHODS

    public void SetMessage(string message, Color color)
    {
        Text.text = message;
        Text.color = color;
    }

    public void Remove()
    {
        Destroy(gameObject);
    }
    #endregion
}
