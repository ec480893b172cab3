using UnityEngine;

/// <summary>
/// Rolls the weather each turn: rain and snow overlays, and thunder that turns a random building into
/// rubble.
/// </summary>
public class WeatherController : MonoBehaviour
{
    [SerializeField]
    FadeMe rain;
    [SerializeField]
    FadeMe snow;

    public void Disaster()
    {
        // FadeIt(false) shows an overlay, FadeIt(true) fades it away.
        rain.FadeIt(Random.value >= Definitions.kRainChance);
        snow.FadeIt(Random.value >= Definitions.kSnowChance);

        if (Random.value < Definitions.kThunderChance)
        {
            GameController gc = GameController.instance;
            System.Collections.Generic.List<Element> buildings = new System.Collections.Generic.List<Element>();
            foreach (Element tile in gc.grid.tiles)
            {
                if (Element.IsBuildingRange(tile.level, false)) buildings.Add(tile);
            }
            if (buildings.Count > 0)
            {
                buildings[Random.Range(0, buildings.Count)].PlaceItem(Definitions.kWildcardBlank, false, false);
                gc.stats.ThunderHit++;
                gc.hud.ShowMessage("Thunder struck a building!");
            }
        }
    }
}
