/*
 * Fills a popup entry for one truck paint colour and, when tapped, passes that colour to the open
 * truck window and closes the popup. The swatch colour comes from UIController, and the label is
 * set for the blue, red and yellow colours only. Any other colour gets an empty label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ColorPickerComponentOptions : UIBehaviourOptions
{
    public Data.SkinColor skinColor;
}

public class ColorPickerComponentCtrl : UIBehaviour
{
    public Image ColorImage;
    public TextMeshProUGUI ColorText;
    
    Data.SkinColor skin;

    /// <summary>
    /// The generic overload casts the options and forwards them to the typed overload, which
    /// expects a ColorPickerComponentOptions.
    /// </summary>
    public override void SetData(UIBehaviourOptions data)
    {
        base.SetData(data);

        SetData(data as ColorPickerComponentOptions);
    }

    public void SetData(ColorPickerComponentOptions data)
    {
        ColorImage.color = UIController.instance.GetSkinColor(data.skinColor);

        string colorName = "";
        if(data.skinColor == Data.SkinColor.BLUE)
        {
            colorName = "Blue";
        }
        else if(data.skinColor == Data.SkinColor.RED)
        {
            colorName = "Red";
        }
        if(data.skinColor == Data.SkinColor.YELLOW)
        {
            colorName = "Yellow";
        }
        ColorText.text = colorName;

        // Kept so that OnClickThis can report which colour this entry stands for.
        skin = data.skinColor;
    }

    /// <summary>
    /// The popup is hidden even when no truck window instance is set.
    /// </summary>
    public void OnClickThis()
    {
        if(TruckWindowCtrl.instance != null)
        {
            TruckWindowCtrl.instance.OnSelectSkinColor(skin);
        }
        UIController.instance.HidePopup();
    }
}
