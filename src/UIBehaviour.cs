/*
 * Base options carrying an id, and a component whose SetData does nothing unless overridden.
 */
using UnityEngine;


public class UIBehaviourOptions {
	public int id;
}

public class UIBehaviour : MonoBehaviour {
	public virtual void SetData(UIBehaviourOptions data) {
	}
}
