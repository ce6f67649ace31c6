/*
 * Holds a laby's inspector-assigned FeuFollet and spot-light points. The getters return the lists
 * themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class LabyScrypt : MonoBehaviour
{

    [SerializeField] private List<Transform> feuFollets = new List<Transform>();
    [SerializeField] private List<Transform> spotLights = new List<Transform>();

    public List<Transform> getFeuFolletPos()
    {
        return feuFollets;
    }

    public List<Transform> getSpotLight()
    {
        return spotLights;
    }
}
