using UnityEngine;

/// <summary>
/// On the first run, asks for three houses on three cells in a row; the third one upgrades them. Until
/// then the game stays in the tutorial state.
/// </summary>
public class Tutorial : MonoBehaviour
{
    const string kDone = "TutorialDone";
    static readonly int[,] cells = { { 1, 2 }, { 3, 2 }, { 2, 2 } };

    int step;

    void Start()
    {
        if (PlayerPrefs.GetInt(kDone, 0) == 1)
        {
            return;
        }
        GameController.instance.ChangeGameStateTo(Definitions.GameStates.tutorial);
        GameController.instance.currentSpawn.SetItem(1, false);
        ShowHint();
    }

    void ShowHint()
    {
        string hint = step < 2 ? "Place a house on cell " : "Three joined houses upgrade! Place the last one on cell ";
        GameController.instance.hud.ShowMessage(hint + cells[step, 0] + "," + cells[step, 1]);
    }

    /// <summary>
    /// Places a house when the player releases on the asked cell; anywhere else repeats the hint.
    /// </summary>
    public void CheckTutorial(Element element)
    {
        GameController gc = GameController.instance;
        if (element.x != cells[step, 0] || element.y != cells[step, 1])
        {
            ShowHint();
            return;
        }

        element.PlaceItem(1);
        gc.grid.ClearShowUpgradeFlash();
        gc.grid.UpdateGround();
        gc.hud.ShowUpgradeDisplay(true);
        step++;
        if (step < cells.GetLength(0))
        {
            ShowHint();
            return;
        }

        PlayerPrefs.SetInt(kDone, 1);
        gc.ChangeGameStateTo(Definitions.GameStates.playing);
        gc.currentSpawn.SetRandomItem();
        gc.currentSpawn.transform.position = gc.grid.FindNextFreeCell(element.x, element.y);
        gc.stats.SavePlacehold(gc.currentSpawn.level);
        gc.stats.SaveTiles(gc.grid.tiles);
        gc.stats.Save();
        gc.hud.ShowMessage("Well done!");
    }
}
