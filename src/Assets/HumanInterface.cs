/*
 * Human HUD counter. The last instance to wake becomes Instance, and setNbLight writes the number
 * as text.
 */
using UnityEngine;
using TMPro;

public class HumanInterface : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textMeshPro;
    private static HumanInterface _instance;
    public static HumanInterface Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    public void setNbLight(int x)
    {
        textMeshPro.SetText(x + "");
    }
}
