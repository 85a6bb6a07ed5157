/*
 * Chooses which character receives a card reward, based on the player's level as read from
 * Utility.GetCharacterLevel for the id "o615". Each level band sets a card cap and a rank range:
 * levels 1 to 7 allow at most 25 cards and rank 1 to 2, levels 8 to 15 allow 75 cards and rank 1
 * to 5, and levels above 15 allow 100 cards and rank 1 to 7. GetCardReward keeps the passed
 * character if it fits its band. Otherwise it tries the same-tier session character with the
 * fewest cards, then random characters from other tiers, then locked characters. A locked
 * character found in the game database but not in the session is added to the session through
 * SessionDb.DB.AddLockedCharacter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardRewardDistribution : MonoBehaviour
{
    public static CardRewardDistribution cardRewardDistribution;

    /// <summary>
    /// The accessor returns the static field and creates an instance with new only while that field
    /// is null, so any instance assigned to cardRewardDistribution first is the one returned.
    /// </summary>
    public static CardRewardDistribution CRD
    {
        get
        {
            if (cardRewardDistribution == null)
            {
                cardRewardDistribution = new CardRewardDistribution();
            }

            return cardRewardDistribution;
        }
    }

    /// <summary>
    /// Holds the tier of the character passed to the latest GetCardReward call and is read after
    /// mainInfo has been overwritten, for the other-tier fallback.
    /// </summary>
    string tier = string.Empty;

    public CharacterInfo GetCardReward(CharacterInfo mainInfo)
    {
        tier = mainInfo.tier;
        int characterLevel = Utility.GetCharacterLevel("o615", true);

        // Example: at level 10 with a rank 3 character holding 60 cards, the second branch matches
        // (60 ≤ 75, 0 < 3 ≤ 5) and that character is returned with no lookup; with 80 cards it
        // falls through to the search below.
        if (characterLevel <= 7 && characterLevel > 0 &&
            mainInfo.collectedCardCount <= 25 && mainInfo.rank <= 2 && mainInfo.rank > 0 && mainInfo.id != "o615")
        {
            return mainInfo;
        }
        else if (characterLevel <= 15 && characterLevel > 7 && mainInfo.collectedCardCount <= 75 &&
        mainInfo.rank <= 5 && mainInfo.rank > 0 && mainInfo.id != "o615")
        {
            return mainInfo;
        }
        else if (characterLevel > 15 && mainInfo.collectedCardCount <= 100 &&
        mainInfo.rank <= 7 && mainInfo.rank > 0 && mainInfo.id != "o615")
        {
            return mainInfo;
        }

        List<CharacterInfo> sessionCharacters = SessionDb.DB.GetCharactersByTier(mainInfo.tier);
        List<CharacterInfo> gameCharacters = GameDb.DB.GetCharactersByTier(mainInfo.tier);

        // A character counts as locked when its id is in the game's list for this tier but absent
        // from the session's list.
        List<CharacterInfo> lockedCharacters = new List<CharacterInfo>();

        foreach (CharacterInfo cinfo in gameCharacters)
        {
            CharacterInfo character = sessionCharacters.Find(obj => obj.id == cinfo.id);
            if (character == null)
            {
                lockedCharacters.Add(cinfo);
            }
        }

        // At level zero or below none of these branches run, so mainInfo still holds the passed
        // character, the null check below is skipped and that character is returned unchanged.
        if (characterLevel > 0 && characterLevel <= 7)
        {
            // The arguments mean at most 25 collected cards and a rank above 0 and no higher than
            // 2, matching the first band checked above.
            mainInfo = GetCharacterInfo(sessionCharacters, 25, 0, 2);
            if (mainInfo == null)
            {
                mainInfo = CheckOtherTierSessionCharacters(tier);
            }
        }
        else if (characterLevel > 7 && characterLevel <= 15)
        {
            mainInfo = GetCharacterInfo(sessionCharacters, 75, 0, 5);
            if (mainInfo == null)
            {
                mainInfo = CheckOtherTierSessionCharacters(tier);
            }
        }
        else if (characterLevel > 15)
        {
            mainInfo = GetCharacterInfo(sessionCharacters, 100, 0, 7);
            if (mainInfo == null)
            {
                mainInfo = CheckOtherTierSessionCharacters(tier);
            }
        }

        if (mainInfo == null)
        {
            // Reached only when neither the same-tier search nor the other-tier search found a
            // character.
            mainInfo = giveCardsToLockedCharacters(lockedCharacters);
        }

        return mainInfo;
    }

    /// <summary>
    /// Filters the list to characters with at most value cards, a rank in (rankStartValue,
    /// rankEndValue] and an id other than "o615", then returns the one with the fewest cards. For
    /// example, with limits 75, 0, 5, candidates A (rank 3, 40 cards) and B (rank 1, 20 cards) both
    /// pass and B is returned. It returns null for a null or empty list or when nothing passes the
    /// filter.
    /// </summary>
    public CharacterInfo GetCharacterInfo(List<CharacterInfo> ULCharacters, int value, int rankStartValue, int rankEndValue)
    {
        if (ULCharacters != null && ULCharacters.Count > 0)
        {
            List<CharacterInfo> sessionTierCharacters = ULCharacters.FindAll(obj =>
            obj.collectedCardCount <= value && obj.rank > rankStartValue && obj.rank <= rankEndValue && obj.id != "o615");

            if (sessionTierCharacters != null && sessionTierCharacters.Count > 0)
            {
                // An ascending sort puts the fewest collected cards first; List.Sort is not
                // stable, so the order of characters with equal counts is not fixed.
                sessionTierCharacters.Sort((x, y) => x.collectedCardCount.CompareTo(y.collectedCardCount));

                CharacterInfo info = sessionTierCharacters.FirstOrDefault();
                if (info != null)
                {
                    return info;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Draws random characters until one outside the given tier fits the player's level band or
    /// every distinct character has been drawn, and then returns null. With isfromLocked set, the
    /// pool is all game characters missing from the session, across every tier.
    /// </summary>
    public CharacterInfo CheckOtherTierSessionCharacters(string tier, bool isfromLocked = false)
    {
        bool isAllTraversed = true;
        List<CharacterInfo> traversedCharacters = new List<CharacterInfo>();

        while (isAllTraversed)
        {
            List<CharacterInfo> charactersInSession = SessionDb.DB.GetAllCharacters().ToList();

            if (isfromLocked)
            {
                List<CharacterInfo> sessionCharacters = SessionDb.DB.GetAllCharacters().ToList();
                List<CharacterInfo> gameCharacters = GameDb.DB.GetAllCharacters().ToList();
                List<CharacterInfo> lockedCharacters = new List<CharacterInfo>();

                foreach (CharacterInfo cinfo in gameCharacters)
                {
                    CharacterInfo character = sessionCharacters.Find(obj => obj.id == cinfo.id);
                    if (character == null)
                    {
                        lockedCharacters.Add(cinfo);
                    }
                }

                charactersInSession = lockedCharacters;
            }

            // UnityEngine.Random.Range with int arguments excludes the upper bound, so index stays
            // within the list.
            int index = UnityEngine.Random.Range(0, charactersInSession.Count);

            // The exit test runs before the current pick is recorded, so the loop ends on the draw
            // after the last new character has been added.
            if (traversedCharacters != null && traversedCharacters.Count == charactersInSession.Count)
            {
                break;
            }

            if (traversedCharacters != null && charactersInSession != null)
            {
                if (!(traversedCharacters.Contains(charactersInSession[index])))
                {
                    traversedCharacters.Add(charactersInSession[index]);
                }
            }

            // Characters of the excluded tier are still recorded as drawn, so they count toward
            // the exit condition.
            if (charactersInSession != null && charactersInSession[index].tier != tier)
            {
                int characterLevel = Utility.GetCharacterLevel("o615", true);

                if (characterLevel > 0 && characterLevel <= 7 &&
                charactersInSession[index].collectedCardCount <= 25 &&
                charactersInSession[index].rank <= 2 && charactersInSession[index].rank > 0 &&
                charactersInSession[index].id != "o615")
                {
                    return charactersInSession[index];
                }
                else if (characterLevel > 7 && characterLevel <= 15 &&
                charactersInSession[index].collectedCardCount <= 75 &&
                charactersInSession[index].rank <= 5 && charactersInSession[index].rank > 0 &&
                charactersInSession[index].id != "o615")
                {
                    return charactersInSession[index];
                }
                else if (characterLevel > 15 &&
                charactersInSession[index].collectedCardCount <= 100 &&
                charactersInSession[index].rank <= 7 && charactersInSession[index].rank > 0 &&
                charactersInSession[index].id != "o615")
                {
                    return charactersInSession[index];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Randomly draws a locked character with at most 100 cards and an id other than "o615" and
    /// refreshes its card count from the session. If every candidate is rejected, it falls back to
    /// other-tier locked characters, registers the result in the session when it is not yet there,
    /// and returns it. It returns null for a null or empty list.
    /// </summary>
    public CharacterInfo giveCardsToLockedCharacters(List<CharacterInfo> lockedCharacters = null)
    {
        int characterLevel = Utility.GetCharacterLevel("o615", true);

        // This list holds the session's saved locked characters and is used only to look up stored
        // card counts and to decide whether to add the result.
        List<CharacterInfo> sessionCharacters = SessionDb.DB.GetAllLockedCharacters().ToList();
        CharacterInfo info = new CharacterInfo();

        List<CharacterInfo> traversedCharacters = new List<CharacterInfo>();

        if (lockedCharacters != null && lockedCharacters.Count > 0)
        {
            bool isContinue = true;
            while (isContinue)
            {
                int index = UnityEngine.Random.Range(0, lockedCharacters.Count);
                info = lockedCharacters[index];

                CharacterInfo characterInfo = sessionCharacters.Find(obj => obj.id == info.id);
                if (characterInfo == null)
                {
                    info = null;
                }
                else
                {
                    // The saved count replaces the game's count on the list entry, so the cap test
                    // below uses the player's progress.
                    lockedCharacters[index].collectedCardCount = characterInfo.collectedCardCount;
                }

                // Passing this test sets info to the drawn entry, whatever the lookup above found.
                if (lockedCharacters[index].collectedCardCount <= 100 && lockedCharacters[index].id != "o615")
                {
                    info = lockedCharacters[index];
                }
                else
                {
                    // As in the other-tier search, this exit is checked before the current draw is
                    // recorded.
                    if (traversedCharacters.Count == lockedCharacters.Count)
                    {
                        info = null;
                        break;
                    }

                    if (traversedCharacters != null && lockedCharacters != null)
                    {
                        if (!(traversedCharacters.Contains(lockedCharacters[index])))
                        {
                            traversedCharacters.Add(lockedCharacters[index]);
                        }
                    }
                    info = null;
                }

                if (info != null)
                {
                    // A pick with an empty or null id keeps the loop running.
                    if (!(string.IsNullOrEmpty(info.id)))
                    {
                        isContinue = false;
                    }
                }
            }

            if (info == null)
            {
                // The first entry's tier is passed, but with isfromLocked set the search covers
                // locked characters of other tiers.
                info = CheckOtherTierSessionCharacters(lockedCharacters[0].tier, true);
            }

            if (info != null)
            {
                CharacterInfo sessionCharInfo = sessionCharacters.Find(obj => obj.id == info.id);
                if (sessionCharInfo == null)
                {
                    // Adding the character lets later calls find its saved card count in the
                    // session's locked list.
                    SessionDb.DB.AddLockedCharacter(info);
                }

                return info;
            }
        }
        return null;
    }
}
