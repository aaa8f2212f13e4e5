/*
 * Extends the climb by stacking random mast prefabs on the ship whenever the pirate comes near the
 * top mast, and turns on some coin packs on each new mast. It sits on the same object as
 * GameController, whose start flag sets how close the pirate must come. In each mast, child 0
 * marks where the next mast goes and child 1 holds its inactive coin packs.
 */
using UnityEngine;

public class MastSpawner : MonoBehaviour
{
    public GameObject[] mastPrefabs;

    public Transform pirate;
    public Transform lastMast;
    public Transform ship;

    GameObject lastCoinPack;

    GameController gameController;

    float mastDist;

    private void Start()
    {
        gameController = GetComponent<GameController>();
    }

    private void Update()
    {
        if (gameController.start)
        {
            // During a run, a mast is added once the pirate is within 3 units of the top mast;
            // before the run the distance is 30, so the column is built further ahead.
            mastDist = 3;
        }
        else
        {
            mastDist = 30;
        }

        // Only y positions are compared, and at most one mast is added per frame.
        if (Vector2.Distance(new Vector2(0, pirate.position.y), new Vector2(0, lastMast.position.y)) <= mastDist)
        {
            GameObject g = Instantiate(mastPrefabs[Random.Range(0, mastPrefabs.Length)], new Vector2(0, lastMast.GetChild(0).position.y), Quaternion.identity);
            // Parented to the ship so new masts fall with it.
            g.transform.parent = ship;
            lastMast = g.transform;

            // Masts whose names start with "Mast1" get no coins.
            if (!lastMast.name.StartsWith("Mast1"))
            {
                // The upper bound is exclusive: with 4 packs the count is 0 to 3, and 0 turns on
                // none.
                int coinCount = Random.Range(0, lastMast.GetChild(1).childCount);
                if (coinCount > 0)
                {
                    for (int i = 0; i < coinCount; i++)
                    {
                        int rand = Random.Range(0, lastMast.GetChild(1).childCount);
                        // Rerolls to avoid the pack picked just before; earlier picks can repeat,
                        // so fewer distinct packs than coinCount may turn on.
                        if (lastCoinPack != null)
                        {
                            while (lastMast.GetChild(1).GetChild(rand).gameObject == lastCoinPack)
                            {
                                rand = Random.Range(0, lastMast.GetChild(1).childCount);
                            }
                            lastCoinPack = lastMast.GetChild(1).GetChild(rand).gameObject;
                            lastCoinPack.SetActive(true);
                        }
                        else
                        {
                            lastCoinPack = lastMast.GetChild(1).GetChild(rand).gameObject;
                            lastCoinPack.SetActive(true);
                        }
                    }
                }
            }
        }
    }
}
