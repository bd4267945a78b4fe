/*
 * A tutorial window that shows a caption, a description and one thumbnail, and pauses the scene
 * while it is open. The options choose the thumbnail by exact image name. Closing resumes the
 * scene, runs the OnClose callback if one is set, then closes the window.
 */
using System;
using UnityEngine;
using TMPro;

public class TutorialWindowOptions : ClosableWindowOptions
{
    public string caption;
    public string description;
    public string imageName;
}

public class TutorialWindowCtrl : ClosableWindowCtrl
{
    public static TutorialWindowCtrl instance;

    /// <summary>
    /// Optional callback run on close, after the scene is resumed and before the base close.
    /// </summary>
    public Action OnClose;

    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;

    public GameObject MoneyResourceThumb;
    public GameObject DragNDropThumb;
    public GameObject RagePointsResourceThumb;
    public GameObject SwipeThumb;

    TutorialWindowOptions _options;

    void Awake()
    {
        instance = this;
    }

    public override void SetOptions(ClosableWindowOptions options)
    {
        base.SetOptions(options);

        _SetOptions(options as TutorialWindowOptions);
    }

    void _SetOptions(TutorialWindowOptions options)
    {
        _options = options;

        Title.text = options.caption;
        Description.text = options.description;

        // Each thumbnail shows only when imageName equals its name. For example,
        // "courage_resource_thumb" shows MoneyResourceThumb, and an unknown name leaves all four
        // hidden.
        MoneyResourceThumb.SetActive(options.imageName == "courage_resource_thumb");
        DragNDropThumb.SetActive(options.imageName == "drag_n_drop_thumb");
        RagePointsResourceThumb.SetActive(options.imageName == "rage_points_resource_thumb");
        SwipeThumb.SetActive(options.imageName == "swipe_thumb");

        // The pause is undone only in Close, so every shown tutorial window must be closed through
        // it.
        SceneController.instance.Pause(true);
    }

    public override void Close()
    {
        SceneController.instance.Pause(false);
        if(OnClose != null)
        {
            OnClose();
        }
        base.Close();
    }
}
