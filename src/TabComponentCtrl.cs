/*
 * Tab bar: Awake gives each tab its index, and SelectTab marks the matching tab, shows only the
 * matching content object and then raises onSelectTab.
 */
using UnityEngine;
using UnityEngine.Events;


public class TabComponentCtrl : MonoBehaviour {
	public TabItemButtonCtrl[] tabs;
	public GameObject[] tabContents;
	public int selectedTabIndex;

	public UnityEvent onSelectTab;


	void Awake() {
		if (tabs != null) {
			for (int i = 0; i < tabs.Length; i++) {
				if (tabs[i] != null) {
					tabs[i].tabIndex = i;
				}
			}
		}
	}


	public virtual void SelectTab(int tabIndex) {
		selectedTabIndex = tabIndex;

		// Unlike Awake, this loop needs tabs and every entry to be non-null; an index out of range
		// selects no tab and hides all content.
		for (int i = 0; i < tabs.Length; i++) {
			tabs[i].SetSelected(i == tabIndex);
		}

		if(tabContents != null) {
			for(int i = 0; i < tabContents.Length; i++) {
				if(tabContents[i] == null) {
					continue;
				}

				tabContents[i].gameObject.SetActive(i == tabIndex);
			}
		}

		if (onSelectTab != null) {
			onSelectTab.Invoke();
		}
	}
}
