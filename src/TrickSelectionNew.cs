/*
 * Builds the trick selection screen from session data: one cell per selected-trick slot, one per
 * available trick and one per reward of the current battle. Each cell is cloned from a template
 * that is hidden afterwards. Selected slots and the trick data array are matched through the
 * slot's sibling index minus one. The battle button charges live-event coins where needed, then
 * starts the combat scene or opens a PVP screen. Teardown resets selected counts to 1 and destroys
 * the cloned cells.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TrickSelectionNew : MonoBehaviour {

	public GameObject AvailableTrickCellCache;
	public GameObject SelectedTrickCellCache;
	public GameObject RewardCellCache;
	public Text BattleCostText;

	TrickInfo[] availableTricksData;
	List<CSTrickCell> selectedTrickCells;
	TrickInfo[] selectedTrickdata;
	int selectedHeroCount;

	public Animator trickScrollAnimator;
	LiveEventsInfo liveEventInfo;

	void OnEnable(){

		// The scroll animator runs for two seconds after each enable, then disableScrollAnimator
		// turns it off.
		trickScrollAnimator.enabled = true;

		Invoke("disableScrollAnimator", 2.0f);
	
	}

	/// <summary>
	/// No cells exist until this runs; clearUI removes them again.
	/// </summary>
	public void Init(){

		setData();
	}

	void OnDisable(){


	}

	/// <summary>
	/// Loads the tricks and, for async PVP and live event combat, the live event matching the
	/// episode code, which later supplies the entry cost, and builds the cells.
	/// </summary>
	void setData(){

		availableTricksData = SessionDb.DB.GetAllTricks();
		selectedTrickCells = new List<CSTrickCell>();

		// Arrays are references, so writes through selectedTrickdata change
		// SessionDb.DB.SelectedTricksData itself.
		selectedTrickdata = SessionDb.DB.SelectedTricksData;

		if(GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP 
			|| GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat){

			// Fetched only for these combat types; otherwise liveEventInfo keeps its previous
			// value, null on first use.
			liveEventInfo = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
		}

		setUI();
	
	}

	void setUI(){

		// One cell is made per slot, including empty ones; only non-null slots are filled.
		for (int i = 0; i < selectedTrickdata.Length; i++) {

			CSTrickCell selectTrickCache = Instantiate(SelectedTrickCellCache).GetComponent<CSTrickCell>();
			selectTrickCache.transform.SetParent(SelectedTrickCellCache.transform.parent, false);

			if(SessionDb.DB.SelectedTricksData[i] != null){

				// This also completes a tutorial step when a dynamic tutorial is running, and
				// writes the same data back into its slot.
				SetSelectedTricks(selectTrickCache.gameObject, SessionDb.DB.SelectedTricksData[i], null);
			}

			selectedTrickCells.Add(selectTrickCache);
		
		}

		// Hidden only after cloning, so the clones above come from an active template.
		SelectedTrickCellCache.gameObject.SetActive(false);

		//Set Tricks
		if (availableTricksData != null) {

			for (int i = 0; i < availableTricksData.Length; i++) {


				CSTrickCell availableTrickCache = Instantiate(AvailableTrickCellCache).GetComponent<CSTrickCell>();
				availableTrickCache.transform.SetParent(AvailableTrickCellCache.transform.parent, false);

				availableTrickCache.Init(availableTricksData [i], this);

				// Matches on both id and level. Only the first matching slot is linked to this
				// available cell, so removing it can restore that cell.
				CSTrickCell selectedTrickCell = selectedTrickCells.Where (item => item.trickData.id == availableTricksData [i].id && item.trickData.level == availableTricksData [i].level).FirstOrDefault ();

				if (selectedTrickCell != null) {

					selectedTrickCell.setGetPreviousAvailableTrick (availableTrickCache);

				} 

				// Cells with a count of zero or less are still created and linked, just hidden.
				if (availableTricksData [i].count <= 0) {
					availableTrickCache.gameObject.SetActive (false);
				}


			}
		}

		AvailableTrickCellCache.gameObject.SetActive(false);

		setRewardsUI ();
	}

	void setRewardsUI(){

		CombatInfo combatInfo = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);

		// If no combat matches battleCode, no reward cells are made and selectedHeroCount keeps
		// its previous value.
		if(combatInfo != null){

			for(int i = 0; i < combatInfo.rewards.Length; i ++){

				TSRewardCell rewardCell = Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
				rewardCell.transform.SetParent(RewardCellCache.transform.parent, false);

				rewardCell.Init(combatInfo.rewards[i]);
			}

			selectedHeroCount = combatInfo.noOfHeroes;
		}

		if(GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP 
			|| GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat){

			// The cost text is left unchanged when no live event was found.
			if(liveEventInfo != null){

				BattleCostText.text = liveEventInfo.cost.ToString();
			}
		}

		RewardCellCache.SetActive(false);
	}



	public void SetSelectedTricks(GameObject detectedObject, TrickInfo trickdata, CSTrickCell newAvailableCell){

		if (TutorialController.Instance.IsDynamicTutorialRunning) {
			TutorialController.Instance.SetTutorialStepCompleted ();

			if(GameObject.FindWithTag("TutorialHand") != null)
			{
				Destroy(GameObject.FindWithTag("TutorialHand"));
			}

		}

		CSTrickCell selectedTrick = detectedObject.GetComponent<CSTrickCell>();
		selectedTrick.Init(trickdata, this);

		// The cell the slot was previously linked to, if any, is refreshed after the replacement.
		CSTrickCell previoustTrick = selectedTrick.setGetPreviousAvailableTrick(newAvailableCell);

		if(previoustTrick != null){
			previoustTrick.UpdateAfterReplecement();
		}

		int siblingIndex = selectedTrick.transform.GetSiblingIndex();

		// A slot at sibling index 3 writes selectedTrickdata[2], so slot cells are expected to
		// start at sibling index 1.
		selectedTrickdata[siblingIndex - 1] = trickdata;
	}

	public void RemoveSelectedItem(CSTrickCell previousItem, CSTrickCell selectedItem){

		bool isClone = true;

		// With no linked available cell, a fresh one is cloned from the template using the removed
		// slot's data.
		if(previousItem == null){

			previousItem = Instantiate(AvailableTrickCellCache).GetComponent<CSTrickCell>();
			previousItem.transform.SetParent(AvailableTrickCellCache.transform.parent, false);

			previousItem.Init(selectedItem.trickData, this);

			isClone = false;
		}

		// Reactivates the cell even if it was hidden for a zero count.
		previousItem.gameObject.SetActive(true);

		int siblingIndex = selectedItem.transform.GetSiblingIndex();
		selectedTrickdata[siblingIndex - 1] = null;

		previousItem.UpdateAfterReplecement();

	}

	/// <summary>
	/// Every selected trick's count is reset to 1 and the array is stored back on the session.
	/// </summary>
	void ClearTricks(){
		if (selectedTrickdata != null) {
			for (int i = 0; i < selectedTrickdata.Length; i++) {
				if (selectedTrickdata [i] != null) {
					selectedTrickdata [i].count = 1;
				}
			}

			SessionDb.DB.SelectedTricksData = selectedTrickdata;
		}
	}

	public void DestroyTrickSelection(){

		ClearTricks();
		clearUI();
	}

	void disableScrollAnimator(){

		trickScrollAnimator.enabled = false;
	
	}

	/// <summary>
	/// Clones are destroyed but templates kept. Templates are reactivated because Unity clones an
	/// inactive object as inactive, so the next setUI would otherwise make hidden cells.
	/// </summary>
	void clearUI(){

		Transform selectedTrickContainer = SelectedTrickCellCache.transform.parent;
		
		foreach(Transform child in selectedTrickContainer){

			if(child.gameObject != SelectedTrickCellCache){
				Destroy(child.gameObject);
			}
		}
		
		SelectedTrickCellCache.gameObject.SetActive(true);

		Transform availableContainer = AvailableTrickCellCache.transform.parent;
		
		foreach(Transform child in availableContainer){

			if(child.gameObject != AvailableTrickCellCache){
				Destroy(child.gameObject);
			}
		}
		
		AvailableTrickCellCache.SetActive(true);

		Transform rewardContainer = RewardCellCache.transform.parent;
		
		foreach(Transform child in rewardContainer){

			if(child.gameObject != RewardCellCache){
				Destroy(child.gameObject);
			}
		}
		
		RewardCellCache.SetActive(true);
	}

	public void BattleButtonClick(){

		// Ignored entirely while a dynamic tutorial runs.
		if (TutorialController.Instance.IsDynamicTutorialRunning) {
			return;
		}

		// Sound instance
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_Battle_Effect);

		if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {

			PVPClick ();
		
		} else {

			NormalBattleClick ();

			if(GameObject.FindWithTag("TutorialDialogue") != null)
			{
				Destroy(GameObject.FindWithTag("TutorialDialogue"));
			}

			// Advances the tutorial only when its current group is 3.
			if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted) {
				if (TutorialController.Instance.GetTutorialCurrentGroup () == 3) {
					TutorialController.Instance.SetTutorialStepCompleted ();
				}
			}
		}
	}

	/// <summary>
	/// Records an Equip quest activity for every artifact with a non-empty id on each selected
	/// hero. It then opens the battle screen and loads the combat scene. All of this runs within
	/// the StartCoroutine call, since the only yield comes last.
	/// </summary>
	IEnumerator LoadCombat(){

		UIManager.Instance.BackClick ();

		foreach (string item in SessionDb.DB.SelectedHeroesCodes) {
			if (!string.IsNullOrEmpty (item)) {

				CharacterInfo charInfo = SessionDb.DB.GetCharacterById (item);

				ArtifactInfo[] equipments = charInfo.artifacts;

				for (int i = 0; i < equipments.Length; i++) {
					if (equipments [i] != null && !string.IsNullOrEmpty (equipments [i].id)) {
						QuestController.Instance.AddCountForType (QuestActivity.Equip, 1, "oc52", equipments [i].id);
					}
				}
			}



		}

		UIManager.Instance.CreateScreen ("BattleScreen/CombatScene", true, true);

		GameManager.Instance.LoadCharacterAssets ();

		GameManager.Instance.LoadScene (Scenes.Combat);

		Resources.UnloadUnusedAssets ();

		yield return null;
	} 

	void NormalBattleClick(){

		bool isProceed = false;

		// Only live event combat costs coins here. For example, cost 50 with 40 coins shows the
		// alert and nothing else happens, while 50 coins deducts the cost and proceeds.
		if (liveEventInfo != null && GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat){

			if (SessionDb.DB.currency.Get (CurrencyType.Coins) >= liveEventInfo.cost) {

				isProceed = true;
				SessionDb.DB.currency.Deduct (CurrencyType.Coins, liveEventInfo.cost, "Live");
			
			} else {

				GameManager.Instance.alertController.ShowCommonAlert ("Alert!", "You are out of Coins", AlertType.NotEnough);
			}

		} else {

			isProceed = true;
		}

		if(isProceed){

			if(GameObject.FindWithTag("TutorialHand") != null)
			{
				Destroy(GameObject.FindWithTag("TutorialHand"));
			}
			
			Dictionary<string, object> storyBattleStart = new Dictionary<string, object>();
			storyBattleStart.Add("episodeCode", RewardsHandler.Instance.episodeCode);
			storyBattleStart.Add("episodeNode", RewardsHandler.Instance.battleCode);
			int currentPlayerLevel = Utility.GetCharacterLevel("o615", true);

			storyBattleStart.Add("currentPlayerLevel", currentPlayerLevel.ToString());
			storyBattleStart.Add("numberOfHeroes", SessionDb.DB.SelectedHeroesCodes.Length);

			bool isReplayMode = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);

			storyBattleStart.Add("isReplayMode", isReplayMode ? 1 : 0);

			AnalyticsManager.FireAnalyticsEvent("Story_Battle_Start", storyBattleStart);

			// The combat is started before the selection screen is torn down.
			StartCoroutine (LoadCombat ());

			DestroyTrickSelection ();
			ClearTricks();
		}
	}

	void PVPClick(){

		// PVP requires a found live event and enough coins; no coins are deducted here.
		if (liveEventInfo != null && SessionDb.DB.currency.Get (CurrencyType.Coins) >= liveEventInfo.cost) {

			AsyncPVPController asyncPVP = GameManager.Instance.GetComponent<AsyncPVPController> ();

			// A revenge match applies when the stored revenge id equals the current episode code;
			// otherwise the search screen opens.
			if (UILocalStatus.GetRevengeId () == RewardsHandler.Instance.episodeCode) {
			

				AsyncPVPOpponentSelect opponentScreen = ((GameObject)Instantiate (Resources.Load ("Prefabs/UI/AsyncPVP/PVPOpponentSelect"))).GetComponent<AsyncPVPOpponentSelect> ();
				opponentScreen.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.parent, false);
				opponentScreen.transform.SetAsLastSibling ();

				PVPUser revengeUser = asyncPVP.revangeUser;

				if (revengeUser != null) {
				

					if(revengeUser.myTeam == null){

						// Range(1, 100) on ints yields 1 to 99: 1 to 10 gives one enemy, 11 to 30
						// gives two, and 31 to 99 gives three.
						int randomNumber = UnityEngine.Random.Range(1, 100);
						int randomValue = 0;

						if(randomNumber <= 10){
							randomValue = 1;
						} else if (randomNumber <= 30){
							randomValue = 2;
						} else {
							randomValue = 3;
						}

						SessionDb.DB.enemies =  Utility.GetRandomCharacters(randomValue);

						revengeUser.myTeam = new string[SessionDb.DB.enemies.Length];

						for(int i = 0; i < SessionDb.DB.enemies.Length; i ++){

							// Each entry is "id|Level". The entries are joined with commas below
							// and parsed back into team info.
							revengeUser.myTeam[i] = SessionDb.DB.enemies[i].id + "|" + SessionDb.DB.enemies[i].Level;
						}
					}

					revengeUser.myTeamInfo = Utility.GetTeamFromProtocol (string.Join (",", revengeUser.myTeam));

					SessionDb.DB.enemies = revengeUser.myTeamInfo;
				
					opponentScreen.Init (revengeUser, null, revengeUser.myTeam);

					// Destroy takes effect at the end of the frame, so the opponent udid below is
					// still assigned.
					Destroy (this.gameObject);

					asyncPVP.opponentUdid = revengeUser.udid;
				}
			
			} else {


				GameObject searchScreen = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/AsyncPVP/PVPSearching"));
				searchScreen.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.parent, false);
				searchScreen.transform.SetAsLastSibling ();

			}

			ClearTricks();
			
		
		} else {

			// The shortfall shown is cost minus coins. For example, cost 100 with 30 coins asks
			// for 70; with no live event it asks for 0.
			int coinQty = liveEventInfo != null ? liveEventInfo.cost - SessionDb.DB.currency.Get (CurrencyType.Coins) : 0;

			GameManager.Instance.alertController.ShowCurrencyAlert ("Alert!", string.Empty, "Need more coins for battle.", AlertType.NotEnough, CurrencyType.Coins, coinQty);

		}
	}

	void OnDestroy(){
		
	}
		
	void ShowHand(){

		// Places the tutorial hand at the position of the dynamic step named "Tricks" and triggers
		// its Moving animation.
		GameObject tutHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
		tutHand.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
		tutHand.transform.SetAsLastSibling();

		TutorialStep myGroup = TutorialController.Instance.GetDynamicStepForName("Tricks");
		Vector2 newSize = Utility.GetPositionForPoints(myGroup.position);

		tutHand.transform.GetComponent<RectTransform>().anchoredPosition = newSize;

		tutHand.transform.FindChild ("Parent").GetComponent<Animator> ().SetTrigger ("Moving");
	}

}
