using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Builds the event's hero list from the event's race and rank limits, then fills the screen with
/// one cell per hero and five empty selected-hero slots.
/// </summary>
public class LiveEventHeroSelection :MonoBehaviour
{
    #region Variables
    [Header("Character Selection Objects")]
    //cell templates that are copied for each character
    public GameObject AvailableCharacterCellCache;
    public GameObject SelectedHeroCellCache;

    [Header("Battle Objects")]
    public Button BattleButton;
    public Text Description;
    public Text title;
    public Text timerText;

    //character selected type
    WizardController.CharacterType selectedRace;

    //available characters
    public List<CharacterInfo> availableCharactersInfo;

    //max and min rank for characters
    int rank_Max;
    int rank_Min;
    
    //custom chartacer
    string selectedCustomCharactercode;

    #endregion

    #region Monobehavior Callbacks
    void Start()
    {
        //startup funnctions
        SetData();
        SetCharacterUI();
    }

    #endregion

    #region Private methods
    void SetData()
    {
        //get total characters list
        List<CharacterInfo> allCharacters = SessionDb.DB.GetAllCharacters()
            .ToList();

        selectedRace = RewardsHandler.Instance.raceType;
        rank_Max = RewardsHandler.Instance.max_Rank;
        rank_Min = RewardsHandler.Instance.min_Rank;
        selectedRace = RewardsHandler.Instance.raceType;

        // A max rank of 0 means no upper limit, so any rank up to 100 qualifies; without this no
        // hero would pass the rank filter.
        if(rank_Max == 0)
        {
            rank_Max = 100;
        }

        if(selectedRace != WizardController.CharacterType.None)
        {
            //rank and type sort
            availableCharactersInfo = allCharacters.Where(info => info.characterType == selectedRace 
                                                    && info.rank >= rank_Min && info.rank <= rank_Max).ToList();
        } else
        {
            //rank sort
            availableCharactersInfo = allCharacters.Where(info => info.rank >= rank_Min 
                                                        && info.rank <= rank_Max).ToList();
        }

        //if at most one character is available then add temp char
        if (availableCharactersInfo == null || availableCharactersInfo.Count <= 1)
        {
            // With one or no qualifying heroes, this fixed hero is unlocked and added so the
            // player still has a choice.
            CharacterInfo tempInfo = GameDb.DB.GetCharacterById("o1277");

            List<CharacterInfo> lockedCharacters = SessionDb.DB.GetAllLockedCharacters()
            .ToList();

            if(lockedCharacters != null && lockedCharacters.Count > 0)
            {
                CharacterInfo character = lockedCharacters.Find((obj) =>
                {
                    return (obj.id == tempInfo.id);
                });

                if (character != null)
                {
                    // Carries over the cards already collected for this hero so unlocking it does
                    // not reset its card count.
                    tempInfo.collectedCardCount = character.collectedCardCount;

                    lockedCharacters.Remove(character);
                }
            }

            Utility.UnlockCharacter(tempInfo);

            // Skips the add when the hero already passed the filter, so it never gets two cells.
            if (!availableCharactersInfo.Contains(tempInfo))
            {
                availableCharactersInfo.Add(tempInfo);
            }
        }
        
        //obtian the active custom character id
        selectedCustomCharactercode = Utility.GetActiveCustomCharacter();
    }

    void SetCharacterUI()
    {
        //for all characters available except the custom one instantiate character cell and set its parent to character list
        foreach (CharacterInfo character in availableCharactersInfo)
        {
            string characterId = character.id;

            // This id stands for the custom character, so it is mapped to the player's active
            // custom character before the check below.
            if (character.id == "o615")//if reward is custom character then chaneg id to active custom character
            {
                characterId = selectedCustomCharactercode;
            }

            // The active custom character never gets a cell in the available list.
            if (characterId == selectedCustomCharactercode)
            {
                continue;
            }

            LiveEventCSCharacterCell availableCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<LiveEventCSCharacterCell>();
            // Passing false keeps the template's local layout under the shared parent instead of
            // its world position.
            availableCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            availableCharacterCell.InIt(character.id, character, null);
        }
        //disable cache
        AvailableCharacterCellCache.SetActive(false);

        //instantiate five selected hero cells under the selected hero cell parent
        for (int i = 0; i < 5; i++)
        {
            // Always five slots for chosen heroes, whatever the number of available heroes.
            LiveEventCSCharacterCell selectedCharacterCell = Instantiate(SelectedHeroCellCache).GetComponent<LiveEventCSCharacterCell>();
            selectedCharacterCell.transform.SetParent(SelectedHeroCellCache.transform.parent, false);
        }

        //disable cache
        SelectedHeroCellCache.SetActive(false);
    }

    #endregion

}
