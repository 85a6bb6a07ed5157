/*
 * Stores the player's tutorial progress as completion flags, counters, per-gesture practice counts
 * and per-battle dice-tutorial records, and converts all of it to and from one JSON object.
 * FromJsonObject and ToJsonObject must use matching key names for a value to survive a round trip.
 * The gesture methods look up a GestureTutorialInfo by gesture type, trigger and tutorial type,
 * and some of them match Tricks more loosely. CanLearnGesture both answers its question and
 * creates any missing record. The dice methods look up DiceTutorialLevel entries by episode and
 * battle number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialSession
{
	public const int MAX_TUTORIAL_COUNT = 5;
	public int groupCompleted = 0;
	private bool _isTutorialCompleted = false;

	public bool isDiceTutorialCompleted = false;
	public int diceTutorialCount = 0; 
	public bool isBattleRewardTutorialCompleted = false;

	public bool isLevelUpTutorialCompleted = false;
	public bool isCharacterUpgradeTutorialCompleted = false;
	public bool isCharacterGalleryTutorialCompleted = false;
	public int characterUpgradeTutorialCount = 0;

	public bool isCharacterRankUpTutorialCompleted = false;

	public bool isTricksTutorialCompleted = false;
	public bool isArtifactTutorialCompleted = false;
	public bool isPvpTutorialCompleted = false;
	public bool isSpinWheelTutorialCompleted = false;
	public bool isVictoryTutorialCompleted = false;
	public bool isCharacterInfoLaunched = false;
	public bool isCharacterUnlockCompleted = false;
	public bool isCharacterCardCompleted = false;
	public bool isHardModeTutorialCompleted = false;
	public int characterTutorialCount = 0;

	public bool isTokenDialogueTutorialCompleted = false;
	public bool isArtifactsDialogueTutorialCompleted = false;
	public bool isTricksDialogueTutorialCompleted = false;
	public bool isDailyRewardsTutorialCompleted = false;
	public bool isDailyQuestTutorialCompleted = false;
	public bool isDiceFullTutorialCompleted = false;

	/// <summary>
	/// Both lists are created by the constructor and appended to by FromJsonObject; the gesture
	/// methods below test the gesture list for null before using it.
	/// </summary>
	public List<GestureTutorialInfo> gestureTutorialInfo;
	public List<DiceTutorialLevel> diceTutorialList;

	/// <summary>
	/// Repeats the field initialisers and creates both lists, so a new session starts with every
	/// flag false, every count 0 and both lists empty.
	/// </summary>
	public TutorialSession()
	{
		groupCompleted = 0;
		_isTutorialCompleted = false;

		isBattleRewardTutorialCompleted = false;
		isDiceTutorialCompleted = false;
		isLevelUpTutorialCompleted = false;
		isCharacterGalleryTutorialCompleted = false;
		isCharacterUpgradeTutorialCompleted = false;
		characterUpgradeTutorialCount = 0;
		diceTutorialCount = 0;
		isTricksTutorialCompleted = false;
		isArtifactTutorialCompleted = false;
		isPvpTutorialCompleted = false;
		isSpinWheelTutorialCompleted = false;
		isVictoryTutorialCompleted = false;
		isCharacterInfoLaunched = false;
		isCharacterUnlockCompleted = false;
		isCharacterCardCompleted = false;
		isHardModeTutorialCompleted = false;
		isCharacterRankUpTutorialCompleted =false;
		isTokenDialogueTutorialCompleted = false;
		isArtifactsDialogueTutorialCompleted = false;
		isTricksDialogueTutorialCompleted = false;
		isDailyQuestTutorialCompleted = false;
		isDailyRewardsTutorialCompleted = false;
		isDiceFullTutorialCompleted = false;
		characterTutorialCount = 0;

		gestureTutorialInfo = new List<GestureTutorialInfo> ();
		diceTutorialList = new List<DiceTutorialLevel> ();
	}

	/// <summary>
	/// Stored as an int in GestureTutorialInfo JSON, with Characters at 0 and each later member one
	/// higher, so inserting or reordering members changes what saved values mean.
	/// </summary>
	public enum TutorialType
	{
		Characters = 0,
		ActiveAbilites,
		CharacterTricks,
		AutoPlay,
		Block,
		Combo,
		Chest,
		ReplayBlock,
		Tricks,
		CooldownStart,
		CooldownFinished,
		HealthCollectables,
		EnergyCollectables,
		Mojo,
        MojoDescription,
        MojoDrop,
        AutoGesturedAttack,
        Basic
	};

	/// <summary>
	/// A plain wrapper over _isTutorialCompleted: the setter adds no checks or side effects, and
	/// FromJsonObject writes the field directly.
	/// </summary>
	public bool IsTutorialCompleted
	{
		get { return _isTutorialCompleted; }
		set
		{
			_isTutorialCompleted = value;
		}
	}

	/// <summary>
	/// Derived from characterUpgradeTutorialCount rather than from the
	/// isCharacterUpgradeTutorialCompleted flag: a count of 0 gives false, and 1 or more gives
	/// true.
	/// </summary>
	public bool IsCharacterUpgradeTutorialCompleted
	{
		get 
		{
			if (characterUpgradeTutorialCount < 1)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Reads only isDiceTutorialCompleted; diceTutorialCount and diceTutorialList play no part in
	/// it.
	/// </summary>
	public bool IsDiceTutorialCompleted
	{
		get { return isDiceTutorialCompleted; }
	}

	/// <summary>
	/// Each scalar is read through the Utility helpers with a fallback of false or 0. Several keys
	/// differ from their field names, such as GroupCount, CharacterTutorialCount and the daily keys
	/// with the is prefix, and ToJsonObject writes those same keys.
	/// </summary>
	public void FromJsonObject(JSONObject jsonObj)
	{
		groupCompleted = Utility.JSONObjectInt(jsonObj["GroupCount"], 0);
		_isTutorialCompleted = Utility.JSONObjectBool(jsonObj["TutorialCompleted"], false);
		isDiceTutorialCompleted = Utility.JSONObjectBool(jsonObj["DiceTutorialCompleted"], false);
		isBattleRewardTutorialCompleted = Utility.JSONObjectBool(jsonObj["BattleRewardTutorialCompleted"], false);
		isCharacterGalleryTutorialCompleted = Utility.JSONObjectBool(jsonObj["CharacterGalleryTutorialCompleted"], false);
		isLevelUpTutorialCompleted = Utility.JSONObjectBool(jsonObj["LevelUpTutorialCompleted"], false);
		isCharacterUpgradeTutorialCompleted = Utility.JSONObjectBool(jsonObj["CharacterUpgradeTutorialCompleted"], false);
		characterUpgradeTutorialCount = Utility.JSONObjectInt (jsonObj ["characterUpgradeTutorialCount"], 0);
		diceTutorialCount = Utility.JSONObjectInt (jsonObj ["diceTutorialCount"], 0);
		isTricksTutorialCompleted = Utility.JSONObjectBool(jsonObj["TricksTutorialCompleted"], false);
		isArtifactTutorialCompleted = Utility.JSONObjectBool(jsonObj["ArtifactTutorialCompleted"], false);
		isPvpTutorialCompleted = Utility.JSONObjectBool(jsonObj["PvpTutorialCompleted"], false);
		isSpinWheelTutorialCompleted = Utility.JSONObjectBool(jsonObj["SpinWheelTutorialCompleted"], false);
		isVictoryTutorialCompleted = Utility.JSONObjectBool(jsonObj["VictoryTutorialCompleted"], false);
		isCharacterInfoLaunched = Utility.JSONObjectBool(jsonObj["CharacterInfoLaunched"], false);
		isCharacterUnlockCompleted = Utility.JSONObjectBool(jsonObj["CharacterUnlockCompleted"], false);
		isCharacterCardCompleted = Utility.JSONObjectBool(jsonObj["CharacterCardCompleted"], false);
		isHardModeTutorialCompleted = Utility.JSONObjectBool(jsonObj["HardModeTutorialCompleted"], false);
		isCharacterRankUpTutorialCompleted = Utility.JSONObjectBool (jsonObj ["CharacterRankUpTutorialCompleted"], false);
		isTokenDialogueTutorialCompleted = Utility.JSONObjectBool (jsonObj ["TokenDialogueTutorialCompleted"], false);
		isArtifactsDialogueTutorialCompleted = Utility.JSONObjectBool (jsonObj ["ArtifactsDialogueTutorialCompleted"], false);
		isTricksDialogueTutorialCompleted = Utility.JSONObjectBool (jsonObj ["TricksDialogueTutorialCompleted"], false);
		isDailyQuestTutorialCompleted = Utility.JSONObjectBool (jsonObj ["isDailyQuestTutorialCompleted"], false);
		isDailyRewardsTutorialCompleted = Utility.JSONObjectBool (jsonObj ["isDailyRewardsTutorialCompleted"], false);
		isDiceFullTutorialCompleted = Utility.JSONObjectBool (jsonObj ["isDiceFullTutorialCompleted"], false);
		characterTutorialCount = Utility.JSONObjectInt (jsonObj ["CharacterTutorialCount"], 0);

		// Entries are appended without clearing the current list, so loading into a session that
		// already holds records adds to them.
		JSONObject gestureList = jsonObj["gestureList"];
		if (gestureList != null) {
			List<JSONObject> gestureObjs = gestureList.list;
			for (int i = 0; i < gestureObjs.Count; i++) {
				JSONObject objs = gestureObjs [i];
				GestureTutorialInfo gti = new GestureTutorialInfo ();
				gti.FromJsonObject (objs);
				gestureTutorialInfo.Add (gti);
			}
		}

		// This local name hides the field, so the field is reached through this.
		JSONObject diceTutorialList = jsonObj["diceTutorialList"];
		if (diceTutorialList != null) {
			List<JSONObject> gestureObjs = diceTutorialList.list;
			for (int i = 0; i < gestureObjs.Count; i++) {
				JSONObject objs = gestureObjs [i];
				DiceTutorialLevel diceLevel = new DiceTutorialLevel ();
				diceLevel.FromJsonObject (objs);
				this.diceTutorialList.Add (diceLevel);
			}
		}
	}

	/// <summary>
	/// Writes every scalar that FromJsonObject reads, under the same key, and writes both lists as
	/// arrays; null entries are left out of the arrays.
	/// </summary>
	public JSONObject ToJsonObject()
	{
		JSONObject jo = new JSONObject(JSONObject.Type.OBJECT);
		jo.AddField ("GroupCount", groupCompleted);
		jo.AddField ("TutorialCompleted", _isTutorialCompleted);
		jo.AddField ("DiceTutorialCompleted", isDiceTutorialCompleted);
		jo.AddField ("BattleRewardTutorialCompleted", isBattleRewardTutorialCompleted);
		jo.AddField ("LevelUpTutorialCompleted", isLevelUpTutorialCompleted);
		jo.AddField ("CharacterUpgradeTutorialCompleted", isCharacterUpgradeTutorialCompleted);
		jo.AddField ("characterUpgradeTutorialCount", characterUpgradeTutorialCount);
		jo.AddField("CharacterGalleryTutorialCompleted", isCharacterGalleryTutorialCompleted);
		jo.AddField("diceTutorialCount", diceTutorialCount);
		jo.AddField("TricksTutorialCompleted", isTricksTutorialCompleted);
		jo.AddField("ArtifactTutorialCompleted", isArtifactTutorialCompleted);
		jo.AddField("PvpTutorialCompleted", isPvpTutorialCompleted);
		jo.AddField("SpinWheelTutorialCompleted", isSpinWheelTutorialCompleted);
		jo.AddField("VictoryTutorialCompleted", isVictoryTutorialCompleted);
		jo.AddField("CharacterInfoLaunched", isCharacterInfoLaunched);
		jo.AddField("CharacterUnlockCompleted", isCharacterUnlockCompleted);
		jo.AddField("CharacterCardCompleted", isCharacterCardCompleted);
		jo.AddField("CharacterTutorialCount", characterTutorialCount);
		jo.AddField("HardModeTutorialCompleted", isHardModeTutorialCompleted);
		jo.AddField("CharacterRankUpTutorialCompleted", isCharacterRankUpTutorialCompleted);
		jo.AddField("TokenDialogueTutorialCompleted", isTokenDialogueTutorialCompleted);
		jo.AddField("ArtifactsDialogueTutorialCompleted", isArtifactsDialogueTutorialCompleted);
		jo.AddField("TricksDialogueTutorialCompleted", isTricksDialogueTutorialCompleted);
		jo.AddField("isDailyRewardsTutorialCompleted", isDailyRewardsTutorialCompleted);
		jo.AddField("isDailyQuestTutorialCompleted", isDailyQuestTutorialCompleted);
		jo.AddField("isDiceFullTutorialCompleted", isDiceFullTutorialCompleted);
		JSONObject gestureArray = new JSONObject (JSONObject.Type.ARRAY);
		// Array order follows list order, and FromJsonObject restores that order when it appends
		// the entries back.
		foreach (GestureTutorialInfo gti in gestureTutorialInfo) {
			if (gti != null)
				gestureArray.Add (gti.ToJsonObject ());
		}
		jo.AddField ("gestureList", gestureArray);


		JSONObject diceArray = new JSONObject (JSONObject.Type.ARRAY);
		foreach (DiceTutorialLevel diceLevel in diceTutorialList) {
			if (diceLevel != null)
				diceArray.Add (diceLevel.ToJsonObject ());
		}
		jo.AddField ("diceTutorialList", diceArray);

	
		return jo;
	}

	/// <summary>
	/// Returns the first matching record, or null when the list is null or empty. For Tricks the
	/// trigger is not compared, so a Tricks record of the same gesture type matches any trigger.
	/// </summary>
	public GestureTutorialInfo GetCurrentGestureTutorialInfo(GestureRecognizer.GestureType type, AttackTrigger.TriggerType triggerType,TutorialType tutorialType = TutorialType.Characters) {
		if (gestureTutorialInfo != null && gestureTutorialInfo.Count > 0) {
			if (tutorialType == TutorialType.Tricks) {
				return gestureTutorialInfo.Find (a => a.type == type && a.tutorialType == tutorialType);
			} else {
				return gestureTutorialInfo.Find (a => a.type == type && a.trigger == triggerType && a.tutorialType == tutorialType);
			}
		}
		return null;
	}

	/// <summary>
	/// Adds one to the matching record, or adds a new record with count 1. On a null or empty list
	/// nothing happens, whereas CanLearnGesture adds records even to an empty list.
	/// </summary>
	public void IncreaseCountForGesture (GestureRecognizer.GestureType type, AttackTrigger.TriggerType triggerType, TutorialType tutorialType = TutorialType.Characters) {
		if (gestureTutorialInfo != null && gestureTutorialInfo.Count > 0) {
			GestureTutorialInfo gti = null;
			if (tutorialType == TutorialType.Tricks) {
				gti = gestureTutorialInfo.Find (a => a.type == type && a.tutorialType == tutorialType);
			} else {
				gti = gestureTutorialInfo.Find (a => a.type == type && a.trigger == triggerType && a.tutorialType == tutorialType);
			}
			// For example, a Characters record at count 4 becomes 5, after which CanLearnGesture
			// returns false for it.
			if (gti != null) {
				gti.count++;
			} else {
				gti = new GestureTutorialInfo (type, triggerType, 1, tutorialType);
				gestureTutorialInfo.Add (gti);
			}
		}
	}

	/// <summary>
	/// Always compares all three keys, Tricks included, and has no lower bound, so repeated calls
	/// can take count below zero; a call with no matching record changes nothing.
	/// </summary>
	public void DecreaseCountForGesture (GestureRecognizer.GestureType type, AttackTrigger.TriggerType triggerType, TutorialType tutorialType = TutorialType.Characters) {
		if (gestureTutorialInfo != null && gestureTutorialInfo.Count > 0) {
			GestureTutorialInfo gti = gestureTutorialInfo.Find (a => a.type == type && a.trigger == triggerType && a.tutorialType == tutorialType);
			if (gti != null) {
				gti.count--;
			} 
		}
	}

	/// <summary>
	/// Answers whether more practice prompts are allowed, and creates the record if it is absent.
	/// The limits are 2 for Block and ActiveAbilites, 5 for Characters and 1 for every other type.
	/// A Characters record at count 4 gives 4 &lt; 5, which is true; at count 5 it gives false.
	/// With no record, one is added at count 0 and true is returned; a null list gives false.
	/// </summary>
	public bool CanLearnGesture(GestureRecognizer.GestureType type, AttackTrigger.TriggerType triggerType, TutorialType tutorialType = TutorialType.Characters)
    {
        if (gestureTutorialInfo != null)
        {
            GestureTutorialInfo gti = null;
            if (tutorialType == TutorialType.Tricks)
            {
                // For Tricks only the tutorial type is compared, so the first Tricks record
                // answers for every gesture and trigger.
                gti = gestureTutorialInfo.Find(a => a.tutorialType == tutorialType);
            }
            else
            {
                gti = gestureTutorialInfo.Find(a => a.type == type && a.trigger == triggerType && a.tutorialType == tutorialType);
            }
            if (gti != null)
            {
                int count = 0;
                if (tutorialType == TutorialType.Block)
                {
                    count = 2;
                }
                else if(tutorialType == TutorialType.ActiveAbilites)
                {
                    count = 2;
                }
                else if (tutorialType != TutorialType.Characters)
                {
                    count = 1;
                }
                else
                {
                    count = 5;
                }
                return gti.count < count;
            }
            else
            {
                gti = new GestureTutorialInfo(type, triggerType, 0, tutorialType);
                gestureTutorialInfo.Add(gti);
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Compares all three keys, Tricks included; a null list or no matching record gives 0.
	/// </summary>
	public int GestureCount(GestureRecognizer.GestureType type, AttackTrigger.TriggerType triggerType, TutorialType tutorialType = TutorialType.Characters)
    {
        if (gestureTutorialInfo != null)
        {
            GestureTutorialInfo gti = gestureTutorialInfo.Find(a => a.type == type && a.trigger == triggerType && a.tutorialType == tutorialType);
            if (gti != null)
            {
                return gti.count;
            }
        }
        return 0;
    }

	/// <summary>
	/// Returns true when no matching record exists. Hard mode looks for records with
	/// isHardModeTutorialEnable true, and normal mode for records with isNormalModeTutorialEnabled true.
	/// isHardModeTutorialEnable is consulted only in hard mode.
	/// </summary>
	public bool IsDiceTutorialEnabled(int episodeNo, int battleNo, bool isHardMode) {
		if (isHardMode) {
			DiceTutorialLevel dl = diceTutorialList.Find (a => a.episodeNo == episodeNo && a.battleNo == battleNo && a.isHardModeTutorialEnable == isHardMode);
			if (dl == null) {
				return true;
			}
		} else {
			// In this branch !isHardMode is true, so a record for the same battle with only the
			// hard flag set does not match, and the result is true.
			DiceTutorialLevel dl = diceTutorialList.Find (a => a.episodeNo == episodeNo && a.battleNo == battleNo && a.isNormalModeTutorialEnabled == !isHardMode);
			if (dl == null) {
				return true;
			}

		}
		return false;
	}

	/// <summary>
	/// Does nothing when the list is null or empty. For an existing record it can only turn the
	/// hard flag on, and isNormalMode is ignored; a new record takes both flags as passed.
	/// </summary>
	public void IncreaseCountForDice (int episodeNo, int battleNo, bool isHardMode, bool isNormalMode ) {
		if (diceTutorialList != null && diceTutorialList.Count > 0) {
			// Matches on episode and battle only, so this method never adds a second record for a
			// battle that already has one.
			DiceTutorialLevel diceLevel = diceTutorialList.Find (a => a.episodeNo == episodeNo && a.battleNo == battleNo);
			if (diceLevel != null) {
				if (isHardMode) {
					diceLevel.isHardModeTutorialEnable = isHardMode;

				} 
			} else {
				diceLevel = new DiceTutorialLevel (episodeNo, battleNo, isHardMode, isNormalMode);
				diceTutorialList.Add (diceLevel);
			}
		}
	}



}

/// <summary>
/// One practice counter for a gesture type, attack trigger and tutorial type, saved with each enum
/// as an int.
/// </summary>
[Serializable]
public class GestureTutorialInfo {
	public GestureRecognizer.GestureType type;
	public AttackTrigger.TriggerType trigger;
	public int count;
	public TutorialSession.TutorialType tutorialType; 

	
	public GestureTutorialInfo(GestureRecognizer.GestureType type, AttackTrigger.TriggerType trigger, int count, TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.Characters) {
		this.type = type;
		this.trigger = trigger;
		this.count = count;
		this.tutorialType = tutorialType;
	}

	public GestureTutorialInfo() {

	}

	/// <summary>
	/// The first three keys are read unconditionally. tutorialType is optional and, when absent,
	/// keeps its current value, which is Characters for an instance built with the parameterless
	/// constructor.
	/// </summary>
	public void FromJsonObject(JSONObject jsonObj)
	{
		type = (GestureRecognizer.GestureType) (int) jsonObj ["gestureType"].i;
		trigger = (AttackTrigger.TriggerType)(int)jsonObj ["gestureTrigger"].i;
		count = (int)jsonObj ["count"].i;
		if (jsonObj ["tutorialType"]!= null) {
			tutorialType = (TutorialSession.TutorialType)(int)jsonObj ["tutorialType"].i;
		}

	}

	public JSONObject ToJsonObject()
	{
		
		JSONObject jo = new JSONObject(JSONObject.Type.OBJECT);
		// Enums are written as their int values, the form that FromJsonObject casts back.
		jo.AddField("gestureType", (int)type);
		jo.AddField("gestureTrigger", (int)trigger);
		jo.AddField("count", count);
		jo.AddField("tutorialType", (int)tutorialType);
		return jo;
	}


}
