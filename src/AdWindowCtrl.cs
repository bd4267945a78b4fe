/*
 * Ad window that behaves by whether a callback is given. With a callback, the finish button runs
 * it and closes. Without one, the window closes itself after one second and ignores the close
 * button.
 */
using UnityEngine;

public class AdWindowOptions: ClosableWindowOptions {
	public System.Action callback;
}

public class AdWindowCtrl : ClosableWindowCtrl {

	public GameObject FinishButton;

	private AdWindowOptions _options;

	public override void SetOptions (ClosableWindowOptions options) {
		base.SetOptions (options);
		_SetOptions(options as AdWindowOptions);
	}
	/// <summary>
	/// options must be an AdWindowOptions, because the as-cast in SetOptions yields null otherwise
	/// and this line throws.
	/// </summary>
	private void _SetOptions (AdWindowOptions options) {
		_options = options;
		FinishButton.SetActive(options.callback != null);
		if (options.callback == null) {
			StartCoroutine(_CloseInAWhile());
		}
	}

	private System.Collections.IEnumerator _CloseInAWhile () {
		yield return new WaitForSeconds(1f);
		Close();
	}
	public void OnClickFinishButton () {
		if (_options.callback != null) {
			_options.callback();
		}
		Close();
	}

	public void OnClickCloseButton () {
		if (_options.callback == null) return;
		Close();
	}
}
