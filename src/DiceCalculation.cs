using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This class is used to set the Calculations for the Dice Rewards.
/// </summary>
public class DiceCalculation
{
    public List <CombatReward> rankupRewardList;

    /// <summary>
    /// Splits the options three ways: rows with an id and a category containing "oc71" become
    /// rank-up candidates, other rows with an id are added directly, and rows without an id go into
    /// a weighted pool. Returns at most four rewards, and fewer when there are fewer options.
    /// </summary>
    public List<CombatReward> GetTreasureDiceRewards(List<CombatReward> rewardsList)
    {
        // Reset on every call because GetRankUpReward reads this field, so candidates from an
        // earlier roll never leak into the next one.
        rankupRewardList = new List<CombatReward>();
        List<CombatReward> newRewards = new List<CombatReward>();
        List<CombatReward> secondReward = new List<CombatReward>();

        int optionsCount = rewardsList.Count;
        CombatReward rewardCombat;

            for (int i = 0; i < optionsCount; i++)
            {
                rewardCombat = rewardsList[i];
                string category = rewardCombat.categoryCode;
                string rewardId = rewardCombat.id;
                // The weight is truncated to an int, so 12.9 counts as 12 copies in the pool, and
                // any weight below 1 adds no copies at all.
                int distributionPercentage = (int)rewardCombat.distributionPercentage; ;
                int maxRewardAmount = (int)rewardCombat.maxAmount;
                int minReward = (int)rewardCombat.minAmount;

                if (!string.IsNullOrEmpty(rewardId))
                {
                    if(category.Contains("oc71"))
                    {
                        rankupRewardList.Add(rewardCombat);
                    }
                    else
                    {
                        CombatReward dict = new CombatReward();
                        // Unity's int Random.Range excludes the maximum, so min 5 and max 10 gives
                        // 5 to 9. When min equals max, the result is min.
                        int rewardCount = UnityEngine.Random.Range(minReward, maxRewardAmount);
                        dict.id = rewardId;
                        dict.categoryCode = category;
                        dict.rewardCount = rewardCount;
                        newRewards.Add(dict);
                    }
                }
                else 
                {
                    // Stays empty when the category is neither "oc52" nor "oc50", so that entry is
                    // pooled with an empty id.
                    string artifactIdReward = string.Empty;
                    switch (category)
                    {
                        case "oc52":
                            {
                                ArtifactInfo[] allArtifacts = GameDb.DB.GetAllArtifacts();
                                // Assumes the artifact table is not empty, because Random.Range(0,
                                // 0) returns 0 and indexing an empty array throws.
                                artifactIdReward = allArtifacts[UnityEngine.Random.Range(0, allArtifacts.Length)].id;
                                break;
                            }
                        case "oc50":
                            {
                                TrickInfo[] alltricks = GameDb.DB.GetAllTricks();
                                artifactIdReward = alltricks[UnityEngine.Random.Range(0, alltricks.Length)].id;
                                break;
                            }
                    }

                    // The count is rolled once per pool row, so every copy added below shares that
                    // same count.
                    int rewardCountWildReward = UnityEngine.Random.Range(minReward, maxRewardAmount);

                    CombatReward dict2 = new CombatReward();
                    dict2.categoryCode = category;
                    dict2.id = artifactIdReward;
                    dict2.rewardCount = rewardCountWildReward;


                    // The weight is turned into repeated entries of the same object, so a uniform
                    // index pick is weighted. For example, weights 50 and 30 give 50 and 30 slots,
                    // which is a 50/80 chance for the first.
                    for (int j = 0; j < distributionPercentage; j++)
                    {
                        secondReward.Add(dict2);
                    }
                }
            }

            // The int overload excludes the maximum, so this gives 3 or 4.
            int randomRewardCount = UnityEngine.Random.Range(3, 5);//random reward on dice from 3 to 4
            // Capped by the number of input rows, not by the pool size, so the loop below can need
            // more picks than the pool holds.
            randomRewardCount = Math.Min(randomRewardCount, optionsCount);

            //Random rankup reward inside dice
            if (rankupRewardList.Count > 0)
            {
                // This is added before the loop, so it counts toward the 3 to 4 total.
                CombatReward rankupReward = GetRankUpReward();
                if (rankupReward != null)
                {
                    newRewards.Add(rankupReward);
                }
            }

            //Random special reward from all characters
            while (newRewards.Count < randomRewardCount && secondReward.Count > 0)
            {
                // The loop stops early when the pool runs out of distinct rewards.
                int count = secondReward.Count;
                int randomNum = UnityEngine.Random.Range(0, count);
                CombatReward dict = secondReward[randomNum];
                newRewards.Add(dict);

                //remove dict type reward from list
                secondReward.RemoveAll(child => child.id == dict.id && child.categoryCode == dict.categoryCode);
            }
        return newRewards;
    }

    /// <summary>
    /// Gets the rank up reward.
    /// Get the one of unlockable rankup card rewards based on it's distribution percentage.
    /// </summary>
    /// <returns>The rank up reward.</returns>
    CombatReward GetRankUpReward()
    {
        List<CombatReward> orderedList = new List<CombatReward>();
        // Keeps only candidates whose tier has a treasure character in the session. If none
        // remain, no reward is returned.
        orderedList = rankupRewardList.FindAll(r =>
        {
            return SessionDb.DB.GetTreasureCharacterInfoByTier("oc71-"+r.id).Count > 0;
        });
        if (orderedList.Count == 0)
        {
            return null;
        }
        float totalPer = 0f;
        orderedList.ForEach((r) => { totalPer += r.distributionPercentage; });
        foreach(CombatReward combatReward in orderedList)
        {
            // Rescales the weights in place on the shared objects, so they sum to 100. For
            // example, 30 and 10 become 75 and 25. The stored values stay changed after this call.
            combatReward.distributionPercentage = combatReward.distributionPercentage / totalPer * 100f;
        }

        // Draws 0 to 100 inclusive, to match the 100 total.
        int randomVal = UnityEngine.Random.Range(0, 101);

        int index = 0;
        for (int j = 0; j < orderedList.Count; j++)
        {
            if (j == 0)
            {
                if (randomVal <= orderedList[j].distributionPercentage)
                {
                    index = j;
                    break;
                }
            }
            else
            {
                // The running total is written back into each skipped entry, so the previous entry
                // always holds the cumulative upper bound. For 50, 30, 20 the bounds become 50,
                // 80, 100. This also mutates the reward objects.
                if (randomVal > orderedList[j - 1].distributionPercentage && randomVal <= (orderedList[j - 1].distributionPercentage + orderedList[j].distributionPercentage))
                {
                    index = j;
                    break;
                }
                else
                    orderedList[j].distributionPercentage = orderedList[j - 1].distributionPercentage + orderedList[j].distributionPercentage;
            }
        }

        return orderedList[index];
    }

    /// <summary>
    /// EXPLANATION
    /// Final Rewards = 5 options (always 3 from the compulsary rewards remaining you get one from the random rewards)
    /// Example of random rewards = MG, CR, SR. Probability = MG=50%, CR=30%, SR=20%.
    /// Now out of the 5 rewards, you can repeat 3 of them, you can get MG, CR, SR or only CR, SR. 
    /// Once we receive a reward, the remaining rewards in our random rewards for the dice reset the probability.
    /// If only CR, SR shouldve been selected the any one of the rewards has to be selected again because we cannot repeat a reward
    /// but since we only have CR,SR  in the final list to be selected we have to select one of the two (as we cannot repeat)
    /// 
    /// So if random rewards is only MG, CR then the probabilty recalculates and it is set as MG=60%, CR=30%
    /// </summary>
    /// <returns>The final reward list.</returns>
    /// <param name="originalList">Original list.</param>
    public List<CombatReward> GetFinalRewardList(List<CombatReward> originalList)
    {
        // Every branch stores a copy, so the weight rewriting in the helpers never touches the
        // caller's list.
        List<CombatReward> finalList = new List<CombatReward>();
        List<CombatReward> randomList = new List<CombatReward>();
        List<CombatReward> totalUniqueList = new List<CombatReward>();
        List<CombatReward> uniqueRewards = new List<CombatReward>();

        for (int i = 0; i < originalList.Count; i++)
        {
            CombatReward rew = originalList[i];

            // These checks are in priority order: compulsory 0 goes in first, then weight 100,
            // then the unique pool, then the chance roll. Each reward lands in exactly one bucket.
            if (rew.compulsory == 0)
            {
                finalList.Add(rew.Duplicate());
            }
            else if (rew.distributionPercentage == 100)
            {
                finalList.Add(rew.Duplicate());
            }
            else if (rew.compulsory == 2) // unique rewards
            {
                uniqueRewards.Add(rew.Duplicate());
            }
            else if (rew.specialReward == 1 && rew.chancePercent > 0)
            {
                // Draws 0 to 99, so chancePercent 25 passes on 25 of the 100 values, and 100 or
                // more always passes.
                int random = UnityEngine.Random.Range(0, 100);
                if (random < rew.chancePercent)
                {
                    randomList.Add(rew.Duplicate());
                }
            }
            else
            {
                totalUniqueList.Add(rew.Duplicate());
            }
        }

        if (uniqueRewards.Count > 0)
        {
            float uniqueRaritySum = 0f;
            for (int i = 0; i < uniqueRewards.Count; i++)
            {
                uniqueRaritySum += uniqueRewards[i].distributionPercentage;
            }
            // Float Range can include its maximum. That value is still covered, because the last
            // cumulative bound equals the sum.
            float randomRarity = UnityEngine.Random.Range(0f, uniqueRaritySum);

            finalList.Add(ChooseOneForList(uniqueRewards, randomRarity));
        }

        if (totalUniqueList.Count > 0)
        {
            float totalVal = 0f;
            // The sum of the weights of the special rewards that passed their roll becomes the "no
            // tier" share in the tier draw. A sum of 0 is replaced by 100.
            for (int i = 0; i < randomList.Count; i++)
            {
                totalVal += randomList[i].distributionPercentage;
            }

            if (totalVal == 0)
            {
                totalVal = 100;
            }

            totalUniqueList = ChooseOneTierFromList(totalUniqueList, totalVal);
        }

        // An empty tier result means the draw landed in the special share, so the special rewards
        // are given instead of a tier.
        if (totalUniqueList.Count > 0)
        {
            for (int i = 0; i < totalUniqueList.Count; i++)
            {
                finalList.Add(totalUniqueList[i].Duplicate());
            }
        }
        else
        {
            for (int i = 0; i < randomList.Count; i++)
            {
                finalList.Add(randomList[i].Duplicate());
            }
        }

        return finalList;
    }

    /// <summary>
    /// Chooses a random reward from list based on the random value.
    /// </summary>
    /// <param name="compulsaryRewardList">Reward list.</param>
    /// <param name="randomVal">Random value.</param>
    CombatReward ChooseOneForList(List<CombatReward> compulsaryRewardList, float randomVal)
    {
        CombatReward chosenReward = new CombatReward();
        int index = 0;
        for (int j = 0; j < compulsaryRewardList.Count; j++)
        {
            if (j == 0)
            {
                if (randomVal <= compulsaryRewardList[j].distributionPercentage)
                {
                    index = j;
                    break;
                }
            }
            else
            {
                if (randomVal > compulsaryRewardList[j - 1].distributionPercentage && randomVal <= (compulsaryRewardList[j - 1].distributionPercentage + compulsaryRewardList[j].distributionPercentage))
                {
                    index = j;
                    break;
                }
                else
                    compulsaryRewardList[j].distributionPercentage = compulsaryRewardList[j - 1].distributionPercentage + compulsaryRewardList[j].distributionPercentage;
            }
        }
        chosenReward = compulsaryRewardList[index];
        return chosenReward;
    }

    /// <summary>
    /// Weighted pick of one tier among the eligible rewards, with directRewardPercentage added as
    /// extra weight meaning "none picked". For example, tiers 60 and 30 with a direct share of 100
    /// give 90/190 odds for any tier.
    /// </summary>
    List<CombatReward> ChooseOneTierFromList(List<CombatReward> rewardList, float directRewardPercentage)
    {
        List<CombatReward> finalList = new List<CombatReward>();
        for (int i = 0; i < rewardList.Count; i++)
        {
            CombatReward rew = rewardList[i];
            if (rew.UnlockStyle == 0)
            {
                finalList.Add(rew.Duplicate());
            }
            else if ((rew.categoryCode == "oc71" && SessionDb.DB.GetCharactersByTier("oc71-" + rew.id).Count > 0)
                    || (rew.categoryCode != "oc71"))
            {
                finalList.Add(rew.Duplicate());
            }
        }

        // Sorted by weight, highest first, before the cumulative bounds are built.
        finalList.Sort((x, y) => y.distributionPercentage.CompareTo(x.distributionPercentage));

        float totalSum = 0f;
        for (int i = 0; i < finalList.Count; i++)
        {
            totalSum += finalList[i].distributionPercentage;
        }

        totalSum += directRewardPercentage;
        // The float Range starts at 1, so anything at 1 or below falls to the first entry.
        float randomNum = UnityEngine.Random.Range(1, totalSum);

        int randomRewardIndex = -1;
        for (int i = 0; i < finalList.Count; i++)
        {
            if (i == 0)
            {
                if (randomNum <= finalList[i].distributionPercentage)
                {
                    randomRewardIndex = i;
                    break;
                }
            }
            else
            {
                if (randomNum > finalList[i - 1].distributionPercentage && randomNum <= (finalList[i - 1].distributionPercentage + finalList[i].distributionPercentage))
                {
                    randomRewardIndex = i;
                    break;
                }
                else
                    finalList[i].distributionPercentage = finalList[i - 1].distributionPercentage + finalList[i].distributionPercentage;
            }
        }

        List<CombatReward> chosenList = new List<CombatReward>();
        if (randomRewardIndex != -1)
        {
            CombatReward combatReward = finalList[randomRewardIndex];
            // Multi-character rewards split one rolled count evenly across copies of the same
            // object. For example, a count of 9 across 3 characters gives 3 each, with integer
            // division dropping any remainder.
            if (combatReward.characterCount > 1)
            {
                combatReward.rewardCount = UnityEngine.Random.Range((int)combatReward.minAmount, (int)combatReward.maxAmount);
                int charactersCount = 1;

                if (combatReward.categoryCode == "oc71")
                {
                    charactersCount = SessionDb.DB.GetCharactersByTier("oc71-" + combatReward.id).Count;
                }
                else if (combatReward.categoryCode == "oc24")
                {
                    // The minus 1 keeps one character out of the spread, as the trailing note
                    // says.
                    charactersCount = SessionDb.DB.GetAllCharacters().ToList().Count - 1;   //-1 To remove Youngji from count.
                }

                // Clamped to the number of characters actually available. If that number is 0, no
                // copies are added.
                if (charactersCount < combatReward.characterCount)
                {
                    combatReward.characterCount = charactersCount;
                }

                if (combatReward.characterCount > 0)
                {
                    combatReward.rewardCount = combatReward.rewardCount / combatReward.characterCount;
                }
                for (int j = 0; j < combatReward.characterCount; j++)
                {
                    chosenList.Add(combatReward);
                }
            }
            else
            {
                chosenList.Add(combatReward);
            }
        }

        return chosenList;
    }
}
