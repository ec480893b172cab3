/*
 * Holds game-wide constants (game states, item codes, spawn odds, economy amounts and timings)
 * plus static helpers that turn one Random.value roll into an item code. Each helper walks
 * ascending thresholds in an if/else chain, so the first bound the roll falls under decides the
 * result.
 */
using UnityEngine;

public class Definitions
{
    public enum GameStates
    {
        playing,
        gameover,
        processing,
        menu,
        tutorial
    }

    //Spawn probabilities.
    //random 0.0 -> 1.0

    public const string kCell = "Cell";

    /// <summary>
    /// Bounds are cumulative, so a level's chance is the gap to the previous bound: level 2 gets
    /// 0.75 - 0.6 = 0.15 and level 3 gets 0.02.
    /// </summary>
    public const float kLevel1Chance = 0.6f;

    public const float kLevel2Chance = 0.75f;

    public const float kLevel3Chance = 0.77f;

    public const float kLevel4Chance = 0.78f;

    public const float kEnemyChance = 0.93f;

    public const float kBulldozeChance = 0.97f;

    public const float kWildcardChance = 0.99f;

    public const float kMagicFingerChance = 1.0f;

    public const float kUpgradeMoveTime = 0.25f;

    public const bool kBonusUpgrade = true;

    public const float kCellStartOccupiedChance = 0.3f;


    /// <summary>
    /// The helpers below return these codes as literals: 20 is kEnemyUnit, 99 is kBulldoze, 100 is
    /// kWildCard and 40 is kWildcardBlank.
    /// </summary>
    public const int kEnemyUnit = 20;
    public const int kGraveUnit = 21;
    public const int kWildcardBlank = 40;
    public const int kWildcardMax = 41;
    public const int kWildcardMaxUpgradeTo = 25;
    public const int kWildcardMaxBreakTo = 24;
    public const int kBulldoze = 99;
    public const int kWildCard = 100;
    public const int kMagicFinger = 101;


    public const int kMaxBuildingUpgradable = 8;
    public const int kMaxEnemyUpgradable = 5;
    public const int kCitizenLevel = 4;

    public const int kChestOne = 24;
    public const int kChestTwo = 25;

    public const int kChestTwoCoins = 2500;
    public const int kChestOneCoins = 500;

    public const int kInitialTurns = 200;
    public const int kItemsSetCount = 20;

    public const int kTurnsFromAd = 50;
    public const int kTurnsFromCoin = 250;
    public const int kTurnsFromCoinCost = 1250;
    public const int kCoinsFromAd = 400;
    public const int kCoinsFromShare = 1000;

    public const int kStoreItemMaxLevel1Qty = 10;
    public const int kRestockMaxQty = 5;
    public const string kCap1 = "Max1";
    public const string kCap3 = "Max3";

    public const int kTurnsFromShare = 300;
    public const int kTurnsFromInvite = 50;

    public const int kMaxTurnsRegen = 200;
    public const int kFreeTurnRegenSpeed = 60;

    public const float kAdFrequency = 600;
    public const int kIntersitialForLongGame = 100;

    public const int kFBUpsellSessionRate = 10;

    public const int kEmptyTilesUpsell = 3;

    public const int kCoinGenLevel = 4;
    public const int kBonusUpgradeReq = 3;
    public const int kUpgradeReq = 2;

    public const int kSkeletonArmy = 0;
    public const int kSkeleteSoldier = 8220;
    public const int kCoinPool = 777;
    public const int kTextPool = 778;

    public const float kRainChance = 0.02f;
    public const float kSnowChance = 0.1f;
    public const float kThunderChance = 0.03f;

    /// <summary>
    /// A roll of 0.76 misses 0.6 and 0.75 but is under 0.77, so it gives 3. A roll of 0.95 lands
    /// between kEnemyChance and kBulldozeChance and gives 99. A roll at or above kWildcardChance
    /// matches no branch and keeps the initial 1.
    /// </summary>
    public static int GetRandomLevel() {

        float i = Random.value;
        int result = 1;

        if (i < kLevel1Chance)
        {
            result = 1;
        }else if (i < kLevel2Chance)
        {
            result = 2;
        }
        else if (i < kLevel3Chance)
        {
            result = 3;
        }
        else if (i < kLevel4Chance)
        {
            result = 4;
        }
        else if ( i < kEnemyChance)
        {
            result = 20;
        }else if (i < kBulldozeChance)    
        {

            result = 99;
        }else if ( i < kWildcardChance)
        {
            result = 100;
        }
        return result;
    }

    /// <summary>
    /// Bounds here mix literals with shared constants. Under 0.5 gives 1, under 0.65 gives 2, under
    /// 0.7 gives 3, under 0.75 gives 4, under 0.9 gives 20 and under 0.93 gives 99. Then at most
    /// 0.96 gives 100 and at most 0.97 gives kMagicFinger; anything higher keeps 1.
    /// </summary>
    public static int GetEasyRandomLevel()
    {

        float i = Random.value;
        int result = 1;

        if (i < 0.5f)
        {
            result = 1;
        }
        else if (i < 0.65f)
        {
            result = 2;
        }
        else if (i < 0.7f)
        {
            result = 3;
        }
        else if (i < kLevel2Chance)
        {
            result = 4;
        }
        else if (i < 0.9f)
        {
            result = 20;
        }
        else if (i < kEnemyChance)
        {
            result = 99;
        }
        else if(i <= 0.96f)
        {
            result = 100;
        }else if(i <= kBulldozeChance)
        {
            result = kMagicFinger;
        }
        return result;
    }

    public static int GetRandomStartLevel()
    {
        // Random.Range with int arguments excludes the maximum, so this picks one of the ten
        // values 0 to 9 and returns 20 about one time in ten, before the float roll is taken.
        if(Random.Range(0,10) == 5)
        {
            return 20;
        }

        float i = Random.value;
        // Starts at 4 so rolls of 0.9 or more keep it; below that, under 0.05 gives 40, under 0.5
        // gives 1, under 0.75 gives 2 and under 0.9 gives 3.
        int result = 4;

        if (i < 0.05f)
        {
            result = 40;
        }
        else if (i < 0.5f)
        {
            result = 1;
        }
        else if (i < kLevel2Chance)
        {
            result = 2;
        }
        else if (i < 0.9f)
        {
            result = 3;
        }

        return result;
    }

    /// <summary>
    /// Returns 4 for every roll, since the branch on the roll changes nothing.
    /// </summary>
    public static int BonusRoundItems()
    {
        float i = Random.value;
        int result = 4;

        if (i < 0.5f)
        {
        }

        return result;
    }
}
