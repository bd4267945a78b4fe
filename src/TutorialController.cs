/*
 * Runs the scripted first-mission tutorials. When a mission loads, it looks up that mission's
 * tutorial item. If the item has not been played and the mission has not already been won, it
 * starts the step chain that matches the item's event name. Each chain begins in a coroutine
 * stored in _tutorialCoroutine. It then moves forward through TutorialWindowCtrl OnClose
 * callbacks, button listeners and unit events, and ends by marking a tutorial id as played in
 * LocalStore. Button and unit references are kept in fields so later steps and OnMissionUnloaded
 * can remove the listeners added earlier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Data;

public class TutorialController : MonoBehaviour
{
	public static TutorialController instance;

	/// <summary>
	/// True from PlayTutorial until StopTutorial or mission unload; of the chains, only the swipe
	/// and artillery ones call StopTutorial.
	/// </summary>
	public bool isTutorialPlaying;

	/// <summary>
	/// Only this coroutine is stopped by _StopTutorialCoroutines; delayed steps started directly
	/// with StartCoroutine are not stored here.
	/// </summary>
	private IEnumerator _tutorialCoroutine;

	private ItemButtonCtrl _soldierButton;
	private TrenchActionButtonCtrl _trenchActionButton;
	private int _soldierButtonClickCount;
	private SceneItemBaseCtrl _firstUnit;
	/// <summary>
	/// The latest enemy dropped by a tutorial; the intro waits for its first such enemy to be
	/// killed.
	/// </summary>
	private SceneItemBaseCtrl _soldier;

	private ItemButtonCtrl _granadeButton;
	/// <summary>
	/// Set when the grenade button is pressed or dragged in the drag-and-drop tutorial, and cleared
	/// by OnAfterDragAndDrop.
	/// </summary>
	public bool dragGranadeStepIsPlaying;

	private SceneItemBaseCtrl _machineGunGuy;
	private ItemButtonCtrl _artilleryButton;
	private ItemButtonCtrl _officerButton;


	void Awake()
	{
		instance = this;

		isTutorialPlaying = false;
	}


	public void StartTutorial()
	{
	}

	public bool CheckTutorialNeededAndPlay(int mission)
	{
		// With campaignWins at 3 and mission 2 the check is true, so no tutorial runs.
		if (LocalStore.instance.campaignWins >= mission) // it is a replay
		{
			return false;
		}

		TutorialItemData tutorialItem = Items.instance.GetTutorialItem(mission);
		if (tutorialItem != null)
		{
			// Returns false without playing if this item id is already recorded as played.
			if (IsTutorialPlayed(tutorialItem.itemId)) return false;

			PlayTutorial(tutorialItem);

			return true;
		}
		else
		{
			return false;
		}
	}

	public void OnMissionLoaded()
	{
		// The mission number comes from SceneController; the return value is not used here.
		CheckTutorialNeededAndPlay(SceneController.instance.currentMission);
	}

	public void OnMissionUnloaded()
	{
		// Tears down a running tutorial so its windows, arrow and button listeners do not carry
		// into the next mission.
		_StopTutorialCoroutines();

		isTutorialPlaying = false;

		if (TutorialMessageWindowCtrl.instance != null)
		{
			TutorialMessageWindowCtrl.instance.Close();
		}

		UIController.instance.HideTutorialArrow();

		if (_soldierButton != null)
		{
			_soldierButton.GetComponent<Button>().onClick.RemoveListener(OnClickSoldierButtonListener);
		}

		if (_trenchActionButton != null)
		{
			_trenchActionButton.GetComponent<Button>().onClick.RemoveListener(OnClickTrenchActionButtonListener);
		}
	}

	public bool IsTutorialPlayed(int itemId)
	{
		// In development every tutorial counts as played, so CheckTutorialNeededAndPlay never
		// starts one there.
		if (__Config.env == ENVIRONMENT.DEVELOPMENT) return true;

		return LocalStore.instance.IsTutorialPlayed(itemId);
	}

	private void _StopTutorialCoroutines()
	{
		if (_tutorialCoroutine != null)
		{
			StopCoroutine(_tutorialCoroutine);
		}
	}

	public void PlayTutorial(TutorialItemData tutorialItem)
	{
		isTutorialPlaying = true;
		_PlayTutorial(tutorialItem);
	}

	public void StopTutorial()
	{
		isTutorialPlaying = false;
		_StopTutorialCoroutines();
	}

	private void _PlayTutorial(TutorialItemData tutorialItem)
	{
		// An event name not listed here starts no chain.
		switch (tutorialItem.eventName)
		{
			case "TUTORIAL_INTRO":
				_PlayTutorialIntro();
				break;

			case "TUTORIAL_DRAG_N_DROP":
				_PlayTutorialDragNDrop();
				break;

			case "TUTORIAL_SWIPE":
				_PlayTutorialSwipe();
				break;
		}
	}


	//------------ START intro tutorial -------------//

	private void _PlayTutorialIntro()
	{
		// Stops the previously stored chain so it does not keep running alongside the new one.
		if (_tutorialCoroutine != null) StopCoroutine(_tutorialCoroutine);

		_tutorialCoroutine = _PlayTutorialSoldiersStep1();
		StartCoroutine(_tutorialCoroutine);
	}

	private IEnumerator _PlayTutorialSoldiersStep1()
	{
		// Enemy's soldier drop to the battlefield
		_soldier = SceneController.instance.DropEnemy((int)SceneItemIDs.SOLDIER);
		// The intro drops one enemy soldier at half health and hides the overlay behind the
		// tutorial scope. After 1.5 s it stops the money refill and sets courage to exactly one
		// unit's cost, so the player can afford one soldier.
		_soldier.WalkHelper.StartWalk();
		// Integer halving truncates: 7 HP becomes 3.
		_soldier.healthPoints = (int)(_soldier.healthPoints / 2f);

		GameOverlayWindowCtrl.instance.ShowAll(false);
		GameOverlayWindowCtrl.instance.ShowTutorialScope(true);

		yield return new WaitForSeconds(1.5f);

		SceneController.instance.StopRefillMoney();

		SceneItemData itemData = Items.instance.GetSceneItemById((int)SceneItemIDs.SOLDIER);
		SceneController.instance.currentCouragePoints = itemData.cost.cost;

		GameOverlayWindowCtrl.instance.RefreshItemButtons();

		UIController.instance.ShowTutorialWindow("Hello Commander", "You will command our troops to assault against enemy trenches!", null);
		// The next step runs when the player closes the window; the handler clears OnClose first
		// so it fires only once.
		TutorialWindowCtrl.instance.OnClose += () =>
		{
			TutorialWindowCtrl.instance.OnClose = null;

			GameOverlayWindowCtrl.instance.ShowCoinResourcePanel(true);
			GameOverlayWindowCtrl.instance.ShowBottomContainer(true);
			GameOverlayWindowCtrl.instance.ShowTutorialScope(false);

			GameOverlayWindowCtrl.instance.LoadForTutorialSoldiersStep1();

			// The soldier is the same unit the enemy dropped, so this button hires one soldier for the
			// player.
			_soldierButton = GameOverlayWindowCtrl.instance.GetItemButton((int)SceneItemIDs.SOLDIER);
			_soldierButton.GetComponent<Button>().onClick.AddListener(OnClickSoldierButtonListener);

			UIController.instance.ShowTutorialArrow(_soldierButton.gameObject, 0);
		};
	}

	/// <summary>
	/// Reads SceneController.lastDroppedUnit, so it depends on the hire having already dropped a
	/// unit when this listener runs.
	/// </summary>
	public void OnClickSoldierButtonListener()
	{
		UIController.instance.HideTutorialArrow();

		_soldierButton.GetComponent<Button>().onClick.RemoveListener(OnClickSoldierButtonListener);

		_firstUnit = SceneController.instance.lastDroppedUnit;
		_firstUnit.WalkHelper.OnReachedTrench += OnFirstUnitReachedTrench;

		GameOverlayWindowCtrl.instance.ShowMoneyResourcePanel(true);

		// Resets courage to 0 and resumes refilling, handing the economy back to normal play.
		SceneController.instance.currentCouragePoints = 0;
		SceneController.instance.StartRefillMoney();
	}

	public void OnFirstUnitReachedTrench(int trench)
	{
		_firstUnit.WalkHelper.OnReachedTrench -= OnFirstUnitReachedTrench;

		_trenchActionButton = GameOverlayWindowCtrl.instance.GetTrenchActionButton(0);
		_trenchActionButton.GetComponent<Button>().onClick.AddListener(OnClickTrenchActionButtonListener);

		UIController.instance.ShowTutorialArrow(_trenchActionButton.gameObject, 90);
	}

	public void OnClickTrenchActionButtonListener()
	{
		UIController.instance.HideTutorialArrow();

		_trenchActionButton.GetComponent<Button>().onClick.RemoveListener(OnClickTrenchActionButtonListener);

		// The next step waits for the intro's half-health enemy to be killed.
		_soldier.OnItemKilledEvent += OnSoldierKilledEvent;
	}

	public void OnSoldierKilledEvent()
	{
		StartCoroutine(_OnSoldierKilledEvent());
	}

	private IEnumerator _OnSoldierKilledEvent()
	{
		yield return new WaitForSeconds(1f);

		UIController.instance.ShowTutorialWindow("Courage Points", "Courage accumulates automatically.\nSpend it to hire units.", "courage_resource_thumb");
		TutorialWindowCtrl.instance.OnClose += () => {
			TutorialWindowCtrl.instance.OnClose = null;

			// When the window closes, two more half-health enemies drop and the intro is marked
			// as played.
			for (int i = 0; i < 2; ++i)
			{
				// Enemy's soldier drop to the battlefield
				_soldier = SceneController.instance.DropEnemy((int)SceneItemIDs.SOLDIER);
				_soldier.WalkHelper.StartWalk();
				_soldier.healthPoints = (int)(_soldier.healthPoints / 2f);
			}

			LocalStore.instance.MarkTutorialAsPlayed((int)TutorialIDs.TUTORIAL_INTRO);
		};
	}

	//------------ END intro tutorial -------------//


	//------------ START drag and drop tutorial -------------//

	private void _PlayTutorialDragNDrop()
	{
		if (_tutorialCoroutine != null) StopCoroutine(_tutorialCoroutine);

		_tutorialCoroutine = _PlayTutorialDragNDropStep1();
		StartCoroutine(_tutorialCoroutine);
	}

	private IEnumerator _PlayTutorialDragNDropStep1()
	{
        // The drag-and-drop chain drops two half-health enemies. It then sets rage points to twice
        // the grenade's cost, so a cost of 20 gives 40, enough for two grenades.
        for (int i = 0; i < 2; ++i)
        {
			// Enemy's soldier drop to the battlefield
			_soldier = SceneController.instance.DropEnemy((int)SceneItemIDs.SOLDIER);
			_soldier.WalkHelper.StartWalk();
			_soldier.healthPoints = (int)(_soldier.healthPoints / 2f);
		}

		GameOverlayWindowCtrl.instance.ShowAll(false);
		GameOverlayWindowCtrl.instance.ShowTutorialScope(true);

		yield return new WaitForSeconds(1.5f);

		SceneItemData itemData = Items.instance.GetSceneItemById((int)SceneItemIDs.GRANADE);
		SceneController.instance.currentRagePoints = itemData.cost.cost * 2;

		GameOverlayWindowCtrl.instance.RefreshItemButtons();

		UIController.instance.ShowTutorialWindow("Drag 'n' Drop", "Try to destroy enemy with granade!", "drag_n_drop_thumb");
		TutorialWindowCtrl.instance.OnClose += () =>
		{
			TutorialWindowCtrl.instance.OnClose = null;

			GameOverlayWindowCtrl.instance.ShowCoinResourcePanel(true);
			GameOverlayWindowCtrl.instance.ShowBottomContainer(true);
			GameOverlayWindowCtrl.instance.ShowTutorialScope(false);
			GameOverlayWindowCtrl.instance.ShowMoneyResourcePanel(true);

			_granadeButton = GameOverlayWindowCtrl.instance.GetItemButton((int)SceneItemIDs.GRANADE);
			// Listening to both drag start and click means either gesture advances the step.
			_granadeButton.OnStartDrag.AddListener(OnClickGranadeButtonListener);
			_granadeButton.GetComponent<Button>().onClick.AddListener(OnClickGranadeButtonListener);

			UIController.instance.ShowTutorialArrow(_granadeButton.gameObject, 0);
		};
	}

	public void OnClickGranadeButtonListener()
	{
		UIController.instance.HideTutorialArrow();

		_granadeButton.OnStartDrag.RemoveListener(OnClickGranadeButtonListener);
		_granadeButton.GetComponent<Button>().onClick.RemoveListener(OnClickGranadeButtonListener);

		GameOverlayWindowCtrl.instance.ShowRagePointsResourcePanel(true);

		// Stays true until OnAfterDragAndDrop is called.
		dragGranadeStepIsPlaying = true;
	}

	public void OnAfterDragAndDrop()
	{
		dragGranadeStepIsPlaying = false;

		StartCoroutine(_OnAfterDragAndDrop());
	}

	private IEnumerator _OnAfterDragAndDrop()
	{
		// After 2 s the rage window appears. When it closes, the tutorial is marked as played and three
		// enemies drop at full health.
		yield return new WaitForSeconds(2f);

		UIController.instance.ShowTutorialWindow("Rage Points", "Destroy enemies and gain rage!", "rage_points_resource_thumb");
		TutorialWindowCtrl.instance.OnClose += () => {

			TutorialWindowCtrl.instance.OnClose = null;

			LocalStore.instance.MarkTutorialAsPlayed((int)TutorialIDs.DRAG_N_DROP);

			for (int i = 0; i < 3; ++i)
			{
				// Enemy's soldier drop to the battlefield
				_soldier = SceneController.instance.DropEnemy((int)SceneItemIDs.SOLDIER);
				_soldier.WalkHelper.StartWalk();
			}
		};
	}

	//------------ END drag and drop tutorial -------------//


	//------------ START swipe tutorial -------------//

	private void _PlayTutorialSwipe()
	{
		if (_tutorialCoroutine != null) StopCoroutine(_tutorialCoroutine);

		_tutorialCoroutine = _PlayTutorialSwipeStep1();
		StartCoroutine(_tutorialCoroutine);
	}

	private IEnumerator _PlayTutorialSwipeStep1()
	{
		// The swipe chain has no unit or button steps. After 1.5 s it shows one window, and
		// closing it marks it played, lets the stage initialise its units and ends the tutorial.
		yield return new WaitForSeconds(1.5f);

		UIController.instance.ShowTutorialWindow("Swipe", "Swipe the screen to view the whole battlefield!", "swipe_thumb");
		TutorialWindowCtrl.instance.OnClose += () => {

			TutorialWindowCtrl.instance.OnClose = null;

			LocalStore.instance.MarkTutorialAsPlayed((int)TutorialIDs.TUTORIAL_SWIPE);

			SceneController.instance.stage.InitUnits();

			StopTutorial();
		};
	}

	//------------ END swipe tutorial -------------//



	private void _PlayTutorialArtilleryStep1()
	{
		// Enemy's machine gun guy drop to the battlefield
		_machineGunGuy = SceneController.instance.DropEnemy((int)SceneItemIDs.MACHINEGUNGUY);
		// The artillery chain runs step 1, then an artillery click leads to step 2, an officer
		// click to step 3, a second artillery click to step 4 and a ground tap to step 5. Each
		// listener removes itself before it starts the next coroutine.
		_machineGunGuy.WalkHelper.StartWalk();

		// Found by hierarchy path under the instantiated overlay; if that object is renamed or
		// moved, Find returns null and GetComponent throws.
		_artilleryButton = GameObject.Find("GameOverlayWindow(Clone)/BottomContainer/ButtonArtillery").GetComponent<ItemButtonCtrl>();

		UIController.instance.ShowTutorialMessageWindow("YOU CAN USE ARTILLERY FOR DISTANT ATTACK! LET'S USE ONE.", 0);
		UIController.instance.ShowTutorialArrow(_artilleryButton.gameObject, 90);

		_artilleryButton.GetComponent<Button>().onClick.AddListener(OnClickArtilleryButtonListener);

		GameOverlayWindowCtrl.instance.DeactivateAllItemButtons(_artilleryButton);
		// Trench action buttons stay hidden through the artillery steps and are shown again in
		// step 5.
		GameOverlayWindowCtrl.instance.TrenchActionButtonsContainer.gameObject.SetActive(false);
	}

	private IEnumerator _PlayTutorialArtilleryStep2()
	{
		TutorialMessageWindowCtrl.instance.Close();
		UIController.instance.HideTutorialArrow();

		GameOverlayWindowCtrl.instance.DeactivateAllItemButtons(null);

		yield return new WaitForSeconds(1f);

		_officerButton = GameObject.Find("GameOverlayWindow(Clone)/BottomContainer/ButtonOfficer").GetComponent<ItemButtonCtrl>();
		UIController.instance.ShowTutorialMessageWindow("OOPS! THERE IS NO OFFICERS! LET'S DEPLOY AN OFFICER FIRST, HE WILL OPERATE ARTILLERY.", 0);
		UIController.instance.ShowTutorialArrow(_officerButton.gameObject, 0);

		GameOverlayWindowCtrl.instance.DeactivateAllItemButtons(_officerButton);

		_officerButton.GetComponent<Button>().onClick.AddListener(OnClickOfficerButtonListener);
	}

	private IEnumerator _PlayTutorialArtilleryStep3()
	{
		TutorialMessageWindowCtrl.instance.Close();
		UIController.instance.HideTutorialArrow();

		GameOverlayWindowCtrl.instance.DeactivateAllItemButtons(null);

		yield return new WaitForSeconds(1.5f);

		UIController.instance.ShowTutorialMessageWindow("NOW YOU READY TO USE ARTILLERY", 0);
		UIController.instance.ShowTutorialArrow(_artilleryButton.gameObject, 90);

		_artilleryButton.GetComponent<Button>().onClick.AddListener(OnClickArtilleryButtonFinalListener);

		GameOverlayWindowCtrl.instance.DeactivateAllItemButtons(_artilleryButton);
		GameOverlayWindowCtrl.instance.TrenchActionButtonsContainer.gameObject.SetActive(false);
	}

	private IEnumerator _PlayTutorialArtilleryStep4()
	{
		TutorialMessageWindowCtrl.instance.Close();
		UIController.instance.HideTutorialArrow();

		GameOverlayWindowCtrl.instance.DeactivateAllItemButtons(null);

		yield return new WaitForSeconds(1f);

		UIController.instance.ShowTutorialMessageWindow("TAP HERE!", 0);
		UIController.instance.ShowTutorialArrow(_machineGunGuy.gameObject, 0);

		var cameraController = CameraController.instance;
		// Step 4 waits for a ground tap reported by CameraController.
		cameraController.OnTapGround += OnTapGroundEvent;
	}

	private IEnumerator _PlayTutorialArtilleryStep5()
	{
		yield return new WaitForSeconds(3);

		StopTutorial();

		GameOverlayWindowCtrl.instance.TrenchActionButtonsContainer.gameObject.SetActive(true);

		LocalStore.instance.MarkTutorialAsPlayed((int)TutorialIDs.DRAG_N_DROP);
	}

	public void OnClickArtilleryButtonListener()
	{
		_artilleryButton.GetComponent<Button>().onClick.RemoveListener(OnClickArtilleryButtonListener);

		StartCoroutine(_PlayTutorialArtilleryStep2());
	}

	public void OnClickOfficerButtonListener()
	{
		_officerButton.GetComponent<Button>().onClick.RemoveListener(OnClickOfficerButtonListener);

		StartCoroutine(_PlayTutorialArtilleryStep3());
	}

	public void OnClickArtilleryButtonFinalListener()
	{
		_artilleryButton.GetComponent<Button>().onClick.RemoveListener(OnClickArtilleryButtonFinalListener);

		StartCoroutine(_PlayTutorialArtilleryStep4());
	}

	public void OnTapGroundEvent(CameraController.CameraEvent evt)
	{
		var cameraController = CameraController.instance;
		cameraController.OnTapGround -= OnTapGroundEvent;

		TutorialMessageWindowCtrl.instance.Close();
		UIController.instance.HideTutorialArrow();

		// The tap is passed to the stage so it still acts as a normal ground tap. Step 5 then
		// waits 3 s, ends the tutorial and marks DRAG_N_DROP as played.
		SceneController.instance.stage.OnTapGround(evt);

		StartCoroutine(_PlayTutorialArtilleryStep5());
	}
}
