using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The board's rules over a w × h array of cells. Each Element registers itself in tiles at
/// GetIndexFromPos(x, y) when it wakes; cells sit at integer world positions.
/// </summary>
public class Grid
{
    public int w = 6;
    public int h = 6;
    public Element[] tiles;

    List<Element> flashing = new List<Element>();

    public Grid()
    {
        tiles = new Element[w * h];
    }

    /// <summary>
    /// True while a unit or merge slide runs.
    /// </summary>
    public bool movingUnits
    {
        get
        {
            foreach (Element tile in tiles)
            {
                if (tile && tile.sliding) return true;
            }
            return false;
        }
    }

    public int GetIndexFromPos(int x, int y)
    {
        return y * w + x;
    }

    Element At(int x, int y)
    {
        return x >= 0 && x < w && y >= 0 && y < h ? tiles[GetIndexFromPos(x, y)] : null;
    }

    List<Element> Neighbours(Element element)
    {
        List<Element> neighbours = new List<Element>();
        foreach (Element n in new[] { At(element.x - 1, element.y), At(element.x + 1, element.y), At(element.x, element.y - 1), At(element.x, element.y + 1) })
        {
            if (n) neighbours.Add(n);
        }
        return neighbours;
    }

    /// <summary>
    /// The cells holding level that are joined to (x, y) through their four sides, (x, y) left out.
    /// </summary>
    List<Element> Joined(int x, int y, int level)
    {
        Element start = At(x, y);
        List<Element> joined = new List<Element>();
        Stack<Element> open = new Stack<Element>();
        open.Push(start);
        while (open.Count > 0)
        {
            foreach (Element next in Neighbours(open.Pop()))
            {
                if (next != start && next.level == level && !joined.Contains(next))
                {
                    joined.Add(next);
                    open.Push(next);
                }
            }
        }
        return joined;
    }

    public GameObject GetObjectAtMousePosition()
    {
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Element element = At(Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.y));
        return element ? element.gameObject : null;
    }

    static bool Upgradable(int level)
    {
        return Element.IsBuildingRange(level, true) || Element.IsEnemyRange(level, true) || Element.IsJunkRange(level);
    }

    /// <summary>
    /// True when at least kUpgradeReq cells of level are joined to (x, y) and the level upgrades.
    /// showFlash marks them until ClearShowUpgradeFlash. upgrade slides them into (x, y) and places
    /// the next level there, a bonus one when kBonusUpgradeReq or more joined.
    /// </summary>
    public bool CheckUpgrade(int x, int y, int level, bool upgrade, bool showFlash)
    {
        if (level == Definitions.kWildCard)
        {
            return CheckWildcard(x, y, upgrade, showFlash);
        }
        if (!Upgradable(level)) return false;

        List<Element> joined = Joined(x, y, level);
        if (joined.Count < Definitions.kUpgradeReq) return false;

        if (showFlash)
        {
            foreach (Element e in joined)
            {
                SetAlpha(e, 0.5f);
            }
            flashing.AddRange(joined);
        }

        if (upgrade)
        {
            Element target = At(x, y);
            CountMerge(joined.Count + 1);
            foreach (Element e in joined)
            {
                e.GoToAndReset(target.transform.position);
            }
            int next = level == Definitions.kWildcardMax ? Definitions.kWildcardMaxUpgradeTo : level + 1;
            target.PlaceItem(next, true, true, Definitions.kBonusUpgrade && joined.Count >= Definitions.kBonusUpgradeReq);
        }
        return true;
    }

    /// <summary>
    /// Tries the neighbours' levels, highest first, and keeps the first that upgrades in the
    /// placeholder's checkLevel. A placed wildcard that matches nothing turns into rubble.
    /// </summary>
    bool CheckWildcard(int x, int y, bool upgrade, bool showFlash)
    {
        List<int> levels = new List<int>();
        foreach (Element n in Neighbours(At(x, y)))
        {
            if (!levels.Contains(n.level)) levels.Add(n.level);
        }
        levels.Sort();
        levels.Reverse();

        if (upgrade)
        {
            GameController.instance.stats.Wildcard++;
        }
        foreach (int level in levels)
        {
            if (CheckUpgrade(x, y, level, upgrade, showFlash))
            {
                GameController.instance.currentSpawn.checkLevel = level;
                return true;
            }
        }
        if (upgrade)
        {
            At(x, y).PlaceItem(Definitions.kWildcardBlank, false, false);
        }
        return false;
    }

    void CountMerge(int count)
    {
        StatsController stats = GameController.instance.stats;
        if (count >= 4) stats.More4++;
        if (count >= 5) stats.More5++;
        if (count >= 6) stats.More6++;
        if (count >= 7) stats.More7++;
        if (count >= 8) stats.More8++;
    }

    static void SetAlpha(Element element, float alpha)
    {
        SpriteRenderer item = element.transform.GetChild(0).GetComponent<SpriteRenderer>();
        Color color = item.color;
        color.a = alpha;
        item.color = color;
    }

    public void ClearShowUpgradeFlash()
    {
        foreach (Element e in flashing)
        {
            SetAlpha(e, 1f);
        }
        flashing.Clear();
    }

    /// <summary>
    /// The units joined to unit are trapped when no cell beside them is free. Each then becomes a
    /// grave; with upgrade the graves are checked at unit's cell.
    /// </summary>
    public void FindTrapped(Element unit, bool upgrade)
    {
        List<Element> group = Joined(unit.x, unit.y, Definitions.kEnemyUnit);
        group.Add(unit);
        foreach (Element e in group)
        {
            foreach (Element n in Neighbours(e))
            {
                if (!n.occupied) return;
            }
        }
        foreach (Element e in group)
        {
            e.PlaceItem(Definitions.kGraveUnit, false, true);
            GameController.instance.stats.EnemyCount++;
        }
        if (upgrade)
        {
            CheckUpgrade(unit.x, unit.y, Definitions.kGraveUnit, true, false);
        }
    }

    /// <summary>
    /// Each unit steps to a random free cell beside it. A unit with none is checked for a trap.
    /// </summary>
    public void MoveAllUnits(bool animate)
    {
        List<Element> units = new List<Element>();
        foreach (Element tile in tiles)
        {
            if (tile.canMove) units.Add(tile);
        }
        foreach (Element unit in units)
        {
            // A unit trapped by an earlier one has become a grave.
            if (!unit.canMove) continue;

            List<Element> free = Neighbours(unit).FindAll(n => !n.occupied);
            if (free.Count == 0)
            {
                FindTrapped(unit, true);
                continue;
            }
            Element to = free[Random.Range(0, free.Count)];
            to.PlaceItem(Definitions.kEnemyUnit, false, false);
            unit.MoveTo(to.transform.position, animate);
        }
    }

    /// <summary>
    /// The position, on top of the board (z = -1), of the first free cell from (x, y) on in index
    /// order, wrapping around.
    /// </summary>
    public Vector3 FindNextFreeCell(int x, int y)
    {
        int start = GetIndexFromPos(x, y);
        for (int i = 0; i < tiles.Length; i++)
        {
            Element tile = tiles[(start + i) % tiles.Length];
            if (!tile.occupied) return new Vector3(tile.x, tile.y, -1f);
        }
        return new Vector3(x, y, -1f);
    }

    /// <summary>
    /// Each building of kCoinGenLevel or more earns level − kCoinGenLevel + 1 coins, twice that if
    /// bonus.
    /// </summary>
    public void GenerateRevenue()
    {
        int total = 0;
        foreach (Element tile in tiles)
        {
            if (Element.IsBuildingRange(tile.level, false) && tile.level >= Definitions.kCoinGenLevel)
            {
                int coins = (tile.level - Definitions.kCoinGenLevel + 1) * (tile.IsBonus() ? 2 : 1);
                GameObject coin = FastPoolManager.GetPool(Definitions.kCoinPool).FastInstantiate(null);
                coin.transform.position = tile.transform.position;
                coin.GetComponent<TextFloatGone>().SetNum(coins);
                total += coins;
            }
        }
        if (total > 0)
        {
            GameController.instance.stats.AddCoins(total);
        }
    }

    public void UpdateGround()
    {
        foreach (Element tile in tiles)
        {
            tile.GetComponent<SpriteRenderer>().color = tile.occupied ? Color.grey : Color.white;
        }
    }

    public bool CheckGameOver()
    {
        foreach (Element tile in tiles)
        {
            if (!tile.occupied) return false;
        }
        return true;
    }

    public void Reset()
    {
        foreach (Element tile in tiles)
        {
            tile.Reset(false);
            if (Random.value < Definitions.kCellStartOccupiedChance)
            {
                tile.PlaceItem(Definitions.GetRandomStartLevel(), false, false);
            }
        }
    }
}
