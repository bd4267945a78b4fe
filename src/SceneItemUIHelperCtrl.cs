/*
 * Manages the UI attached to one unit: a floating text popup and a health bar, both taken from
 * SceneController's pool of scene UI objects and parented under UIContainer. SetParent has to come
 * first, because each method reads the owning unit.
 */
using UnityEngine;

public class SceneItemUIHelperCtrl : MonoBehaviour {

    public Transform UIContainer;

    private SceneItemBaseCtrl _parent;
    private HealthBarPrefabCtrl _healthBar;

    public void SetParent(SceneItemBaseCtrl parent)
    {
        _parent = parent;
        Init();
    }

    public void Init()
    {
        // Enemies get their UI container mirrored on x.
        UIContainer.localScale = _parent.isEnemy ? new Vector3(-1f, 1f, 1f) : Vector3.one;
    }

    public void OnUnitKilled() {
        if (_healthBar != null) _healthBar.Return();
    }

    public void Unload()
    {
        Utils.ClearAllChildren(UIContainer);
        _healthBar = null;
    }

    public void Update()
    {
    }

	/// <summary>
	/// Each call takes a new popup from SceneController, places it slightly above the unit and
	/// hands it the text, colour, icon and lifetime.
	/// </summary>
	public void ShowRaisingText(string text, Color color, string iconName, float time, bool isBig)
    {
		Transform raisingText = SceneController.instance.GetSceneItemUIByName ("RaisingTextPrefab").transform;
        raisingText.SetParent(UIContainer);
        raisingText.transform.localPosition = new Vector3(0, 0.25f, 0);
        raisingText.transform.localScale = Vector3.one;

        RaisingTextPrefabCtrl raisingTextCtrl = raisingText.GetComponent<RaisingTextPrefabCtrl>();
        raisingTextCtrl.SetData(text, color, iconName, time);
        if (isBig)
        {
            raisingTextCtrl.SetAsBigger();
        }
    }

    /// <summary>
    /// Bosses never get a bar. Other units fetch one the first time, place it with a random depth
    /// between 0 and -2 and bind it to the unit. Later calls only refresh it.
    /// </summary>
    public void RefreshHealthBar() {
        if (_parent.isBoss)
            return;
        
        if (_healthBar == null) {
			_healthBar = SceneController.instance.GetSceneItemUIByName("HealthBarPrefab").GetComponent<HealthBarPrefabCtrl>();
            _healthBar.transform.SetParent(UIContainer);
            _healthBar.transform.localPosition = new Vector3(0, 0.45f, Random.Range(0f, -2f));
            _healthBar.transform.localScale = Vector3.one;
            _healthBar.SetData(_parent);
        }
        _healthBar.Refresh();
    }
}
