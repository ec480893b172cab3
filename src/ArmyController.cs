/*
 * Spawns a row of pooled soldier units above the gate and moves them down one step per turn until
 * they reach it. After that, each turn they attack and damage the gate. Hit points fall through
 * TakeDamage, and at zero the units die. Reset then returns the units and the army itself to their
 * pools after timed delays and tells the spawner the army is gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArmyController : MonoBehaviour {

    [SerializeField] int dmg = 1;
	[SerializeField] GameObject enemyPrefab;
	[SerializeField] Vector3 gatePosition = new Vector3 (2.5f, 6.75f,0);
    [SerializeField] int hp = 10;

	[SerializeField] int poolID;
	[SerializeField] int unitPoolID;

    List<UnitController> soldiers = new List<UnitController>();

    Vector3 destination;

	GameController gc;

    int turnsToGate;

	void Start () {
		gc = GameController.instance;
	}

    float move = 0.1f;
    public bool archerCanAttack = false;
    public void SpawnArmy (int count, int turnsToGate, int life = 0) {
        archerCanAttack = false;

        // A life of zero or less keeps the current hp.
        hp = life > 0 ? life : hp;
        this.turnsToGate = turnsToGate;

        CalculateMove ();

        for (int i = 0; i < count; i ++) {

            GameObject soldier = FastPoolManager.GetPool (unitPoolID, null, false).FastInstantiate (null);
            soldier.transform.SetParent (transform, false);
            
            // Units alternate right and left of the centre: index 0 sits at 0, 1 at +1, 2 at -1, 3
            // at +2 and 4 at -2.
            if ( i % 2 == 1) {
                soldier.transform.localPosition = new Vector3 ( 0 + (Mathf.CeilToInt ((float)i/2)), 0, 0);
                
            } else {
                soldier.transform.localPosition = new Vector3 (0 - (Mathf.CeilToInt ((float)i/2)), 0, 0);
                
            }
            soldiers.Add (soldier.GetComponent<UnitController> ());
        }
        destination = transform.position;
    }

    void CalculateMove () {
        // The start height is one move step per turn above the gate. With the default gate height,
        // 20 turns gives 6.75 + 2 = 8.75.
        float range = (move * (float)turnsToGate);
        transform.position = new Vector3 (2.5f, gatePosition.y + range, 0);
    }

    public void TakeDamage (int i) {
        hp -= i;
        if (hp <= 0) {
            Dying ();
        }
    }

    void Dying () {
        foreach (UnitController unit in soldiers) {
            unit.Die();
        }
        
        StartCoroutine ("Reset");
    }

    void OnDisable () {
        StopAllCoroutines ();
    }

    public IEnumerator Reset () {
        archerCanAttack = false;
        // After a 2 second wait, units are reset and returned to the pool 0.1 seconds apart.
        // Disabling the army stops this sequence partway.
        yield return new WaitForSeconds (2f);
        foreach (UnitController unit in soldiers) {
            unit.Reset ();
            yield return new WaitForSeconds (0.1f);
            FastPoolManager.GetPool (unitPoolID, null, false).FastDestroy(unit.gameObject);
        }
        soldiers.Clear ();

        gc.spawn.RemoveArmy ();
        yield return new WaitForSeconds (1f);
		FastPoolManager.GetPool (poolID, null, false).FastDestroy(this);
    }

    void DropLoot () {
        
    }

    public void MyTurn () {
        // The step is taken from destination, not the current position, so the restarted Move
        // coroutine glides toward the latest target.
        if (destination.y > gatePosition.y) {
            UnitsMove (true);
            StopCoroutine ("Move");
            StartCoroutine ("Move");
            destination.y -= move;
            // Archers may attack once the target is at or below 8, for example after eight steps
            // down from 8.75.
            if (destination.y <= 8f) {
                archerCanAttack = true;
            }
        }
        else {
            UnitsMove (false);
            UnitsAttack ();
        }
    }

    void UnitsMove (bool move) {
        foreach (UnitController unit in soldiers) {
            unit.Move (move);
        }
    }

    void UnitsAttack () {
        foreach (UnitController unit in soldiers) {
            unit.Attack ();
        }
        gc.stats.GateDamaged (dmg);
    }

    IEnumerator Move () {
        float time = 0;
        Vector3 pos = transform.position;
        while (time < 1) {
            time += Time.deltaTime;
            transform.position = Vector3.Lerp (pos, destination, time);
            yield return null;
        }
        UnitsMove (false);
    }
}
