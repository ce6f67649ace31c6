/*
 * Points at a target that is off screen. While this object's renderer is visible to no camera, it
 * casts a 2D ray from here toward the target on the CamBox layer and moves the indicator to where
 * the ray hits. It hides the indicator again once the renderer is visible.
 */
using UnityEngine;

public class ElementIndicator : MonoBehaviour
{
    [SerializeField] private GameObject indicator;

    [SerializeField] public GameObject target;

    private Renderer rd;

    private bool scaled;

    public static float Multiplicator = 1;

    // Start is called before the first frame update
    private void Start()
    {
        rd = GetComponentInChildren<Renderer>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (target == null) return;

        // Multiplicator is applied once, on the first frame that has a target, so later changes to
        // the static value don't rescale this indicator.
        if (!scaled)
        {
            var v3 = indicator.transform.localScale;
            v3 *= Multiplicator;
            indicator.transform.localScale = v3;
            scaled = true;
        }

        if (!rd.isVisible)
        {
            if (!indicator.activeSelf)
            {
                indicator.SetActive(true);
            }

            var direction = target.transform.position - transform.position;
            var mask = LayerMask.GetMask("CamBox");

            var hit = Physics2D.Raycast(transform.position, direction, float.MaxValue, mask);

            if (hit.collider != null)
            {
                indicator.transform.position = hit.point;
            }
        }
        else if (indicator.activeSelf)
        {
            indicator.SetActive(false);
        }
    }
}
