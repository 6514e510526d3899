/*
 * Runs a step-by-step tutorial in which a static progress index picks which entry of popups, and
 * of the matching optional array, is shown. Start restores progress and the running flag from
 * saved data; on the title screen it only offers the tutorial popup when the PlayerPrefs flag is
 * unset. Callers advance with addProgress or addProgressDelayed, passing the step they just
 * finished; both first hide every popup, then show the next one at once or 60 frames later. Some
 * steps also move the builder to a layer and flash target cells.
 */
using UnityEngine;
using System.Collections;

public class tutorial : MonoBehaviour
{
	public static bool doingTutorial = false;

	public GameObject titlepopup;
	public GameObject oxygenPopup;
	public GameObject promo;

    public GameObject[] popups;
	public GameObject[] optional;
	/// <summary>
	/// Indexes both popups and optional; hidePops reads optional at every popups index, so optional
	/// must be at least as long as popups.
	/// </summary>
	public static int progress;

	public bool titleScreen = true;

	public static tutorial self;

	public static int sub1;
	public static int sub2;
	public static int sub3;
	public static int sub4;
	public static int sub5;
	public static int sub6;
	public static int sub7;

	public static bool showOxygen;

	void Start()
	{
		self = this;

		doingTutorial = dataController.data.doingTutorial;
		progress = dataController.data.tutorialProgress;

		if (titleScreen){
			tutorialCheck ();
		}
		else if (doingTutorial) {
			popups [progress].SetActive (true);
		}
	}

	void tutorialCheck()
	{
		if (titleScreen) {
			if (PlayerPrefs.GetInt ("tutorial") == 0) {
				titlepopup.SetActive (true);
			}
		}
	}

	public void promoPopup()
	{
		StartCoroutine (showPromo ());
	}

	public void showOxygenPop()
	{
		builderUI.self.setSpeed (0);
		playerBuilder.self.goToCord (new cord (33, 28, 15), true);
		oxygenPopup.SetActive (true);
	}

	public void closeOptional(GameObject menu)
	{
		menu.SetActive (false);

	}

	public void startTutorial()
	{		
		titlepopup.SetActive(false);
		// A stored value of 1 keeps tutorialCheck from showing the title popup on later launches.
		PlayerPrefs.SetInt ("tutorial", 1);

		doingTutorial = true;

		titleUI.self.startTutorial ();
	}

	public void closeTutorial()
	{
		titlepopup.SetActive(false);
		PlayerPrefs.SetInt ("tutorial", 1);
	}

	/// <summary>
	/// Advances only when step equals the current step, so a repeated or stale trigger for an
	/// earlier step does nothing.
	/// </summary>
	public void addProgress(int step)
	{
		if (step == progress) {
			progress++;
			hidePops ();

			popups[progress].SetActive(true);

			// Null optional entries mark steps with no extra panel.
			if (optional [progress] != null) {
				optional [progress].SetActive (true);
			}

			// Steps 4, 10, 14 and 24 also switch the builder's layer and flash the cells to use in
			// red.
			if (progress == 4) {
				playerBuilder.self.setLayer (15);

				builderUI.self.tutorialCellFlash(new cord (34, 33, 15), Color.red, 5);
				builderUI.self.tutorialCellFlash(new cord (35, 33, 15), Color.red, 5);
			}

			if (progress == 10) {
				playerBuilder.self.setLayer (13);
				builderUI.self.tutorialCellFlash(new cord (30, 33, 13), Color.red, 11);
			}

			if (progress == 14) {
				playerBuilder.self.setLayer (15);

				builderUI.self.tutorialCellFlash(new cord (33, 30, 15), Color.red, 15);
				builderUI.self.tutorialCellFlash(new cord (33, 29, 15), Color.red, 15);
				builderUI.self.tutorialCellFlash(new cord (33, 28, 15), Color.red, 15);
			}

			if (progress == 24) {
				playerBuilder.self.setLayer (15);

				builderUI.self.tutorialCellFlash(new cord (33, 36, 15), Color.red, 25);
			}

			if (tutorial.progress == 63) {
			}
		}
	}

	public void addProgressDelayed(int step)
	{
		if (step == progress) {
			progress++;
			hidePops ();

				StartCoroutine (activatePop ());
		}
	}

	IEnumerator showPromo()
	{

		// Counts 2400 frames, not seconds, so the wait depends on frame rate: about 40 seconds at
		// 60 fps.
		for (int i = 0; i < 2400; i++) {
			yield return null;
		}

		promo.SetActive (true);

	}

	IEnumerator activatePop()
	{


		for (int i = 0; i < 60; i++) {
			yield return null;
		}

		// Reads progress when the 60 frames end, not when the coroutine was started.
		popups [progress].SetActive (true);

		if (optional [progress] != null) {
			optional [progress].SetActive (true);
		}
		



	}

	void hidePops()
	{
		for (int i = 0; i < popups.Length; i++) {
			popups [i].SetActive (false);

			if (optional [i] != null) {
				optional [i].SetActive (false);
			}
		}
	}
}
