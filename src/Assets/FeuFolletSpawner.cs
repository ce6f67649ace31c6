/*
 * On the master client, keeps up to maxCount FeuFollet alive, spawning one every delay seconds at
 * a random free position. InitList fills the positions from LabyManager, each flagged true while
 * free. DestroyedFeuFollet frees a slot and lowers count, so spawning resumes.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;

public class FeuFolletSpawner : MonoBehaviour
{
    private static FeuFolletSpawner _instance;

    [SerializeField] private FeuFollet feuFollet;
    private Dictionary<Transform, bool> positions;

    private int count;
    [SerializeField] private int maxCount;
    [SerializeField] private int delay;
    /// <summary>
    /// -1 means no spawn is scheduled. Because the field starts at 0, the first spawn is immediate.
    /// After the cap is reached it is -1, so after a destroy the first frame only arms the timer.
    /// </summary>
    private float nextTime;

    public static FeuFolletSpawner Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!PhotonNetwork.IsMasterClient || positions == null || PlayerManager.Instance.player == null) return;
        if (nextTime == -1 && count < maxCount)
        {
            nextTime = Time.time + delay;
        }
        else if (count < maxCount && Time.time >= nextTime)
        {
            var index = getRandomPosition();
            var newFeuFollet = PhotonNetwork
                .Instantiate(feuFollet.gameObject.name, positions.ElementAt(index).Key.position, Quaternion.identity)
                .GetComponent<FeuFollet>();
            newFeuFollet.PositionIndex = index;
            positions[positions.ElementAt(index).Key] = false;
            count++;
            // For example, with maxCount 3 and delay 5, spawns happen at t, t+5 and t+10, then
            // nextTime stays -1 until one is destroyed.
            nextTime = count == maxCount ? -1 : Time.time + delay;
        }
    }

    private int getRandomPosition()
    {
        int index;
        KeyValuePair<Transform, bool> pos;
        do
        {
            index = Random.Range(0, positions.Count);
            pos = positions.ElementAt(index);
        } while (!pos.Value);

        return index;
    }

    public void DestroyedFeuFollet(FeuFollet ff)
    {
        if (!PhotonNetwork.IsMasterClient) return;
        positions[positions.ElementAt(ff.PositionIndex).Key] = true;
        count--;
    }

    public void InitList()
    {
        positions = new Dictionary<Transform, bool>();
        foreach (var pos in LabyManager.Instance.getLabysFeuFollet()) positions.Add(pos, true);
    }
}
