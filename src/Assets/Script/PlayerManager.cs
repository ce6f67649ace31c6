using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    private static PlayerManager _instance;
    public GameObject player;

    public static PlayerManager Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }
}
