using UnityEngine;
using TMPro;

/// <summary>
/// Soul HUD with two counters, lights remaining and FeuFollet total, each written to its own label
/// as text. The last instance to wake becomes Instance.
/// </summary>
public class SoulInterface : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textMeshPro;
    [SerializeField] private TextMeshProUGUI txtmp_FeuFollet;
    private static SoulInterface _instance;
    public static SoulInterface Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    public void setNbLight(int x)
    {
        textMeshPro.SetText(x + "");
    }

    public void setNbFeuFollet(int x)
    {
        txtmp_FeuFollet.SetText(x + "");
    }
}
