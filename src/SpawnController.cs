using UnityEngine;

/// <summary>
/// Sends an army from the pool every turnsPerArmy turns. While one is out, it marches each turn, and
/// once the archers can reach it, each building of kCitizenLevel or more shoots it for 1 damage.
/// </summary>
public class SpawnController : MonoBehaviour
{
    [SerializeField]
    int turnsPerArmy = 20;
    [SerializeField]
    int armySize = 3;
    [SerializeField]
    int turnsToGate = 20;
    [SerializeField]
    int life = 10;

    ArmyController army;
    int turns;

    public void MyTurn()
    {
        if (army == null)
        {
            turns++;
            if (turns >= turnsPerArmy)
            {
                turns = 0;
                army = FastPoolManager.GetPool(Definitions.kSkeletonArmy, null, false).FastInstantiate(null).GetComponent<ArmyController>();
                army.SpawnArmy(armySize, turnsToGate, life);
                GameController.instance.hud.ShowMessage("An army is marching on the gate!");
            }
            return;
        }

        army.MyTurn();
        if (army.archerCanAttack)
        {
            int archers = 0;
            foreach (Element tile in GameController.instance.grid.tiles)
            {
                if (Element.IsBuildingRange(tile.level, false) && tile.level >= Definitions.kCitizenLevel) archers++;
            }
            army.TakeDamage(archers);
            // A dying army stops its archers' attack and goes back to its pool on its own.
            if (!army.archerCanAttack)
            {
                army = null;
            }
        }
    }

    public void RemoveArmy()
    {
        army = null;
    }

    /// <summary>
    /// An army still out is sent back to its pool.
    /// </summary>
    public void Reset()
    {
        turns = 0;
        if (army != null)
        {
            army.StartCoroutine(army.Reset());
            army = null;
        }
    }
}
