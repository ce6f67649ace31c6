/*
 * Gathers LabyScrypt instances as they spawn. Once laby_count have registered, it tells both
 * spawners to build their position lists, which it supplies by joining every laby's points in
 * registration order.
 */
using System.Collections.Generic;
using UnityEngine;

public class LabyManager : MonoBehaviour
{
    [SerializeField] private FeuFolletSpawner ffSpawner;
    [SerializeField] private LightSpawner lightSpawner;
    [SerializeField] private int laby_count;
    private static LabyManager _instance;
    private List<LabyScrypt> Labys = new List<LabyScrypt>();

    public static LabyManager Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    public void addLaby(LabyScrypt laby)
    {
        Labys.Add(laby);
        // Because this checks equality, InitList runs just once, when the last expected laby
        // arrives. With laby_count 0 it never runs.
        if(laby_count == Labys.Count)
        {
            ffSpawner.InitList();
            lightSpawner.InitList();
        }
    }

    public List<Transform> getLabysFeuFollet()
    {
        var tr = new List<Transform>();
        foreach (var laby in Labys) tr.AddRange(laby.getFeuFolletPos());
        return tr;
    }

    public List<Transform> getSpotLightPos()
    {
        var tr = new List<Transform>();
        foreach (var laby in Labys) tr.AddRange(laby.getSpotLight());
        return tr;
    }
}
