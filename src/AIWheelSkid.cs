/*
 * Draws skid marks under an AI car's wheel whenever the parent car's side slip is large enough.
 */
using UnityEngine;

public class AIWheelSkid : MonoBehaviour
{
    [SerializeField]
    private float intensityModifier = 1.5f;

    private Skidmarks skidMarkController;
    private AICarBehavior aiCar;

    private int lastSkidId = -1;

    void Start()
    {
        skidMarkController = GameObject.FindObjectOfType<Skidmarks>();
        aiCar = GetComponentInParent<AICarBehavior>();
    }

    private void LateUpdate()
    {
        float intensity = aiCar.sideSlipAmount;

        if (intensity < 0)
        {
            intensity = -intensity;
        }
        else
            intensity = System.Math.Max(intensity, -0.08f);

        // Both branches above leave the slip's absolute value, so -0.1 counts as 0.1 and marks.
        // Feeding back the returned id chains segments, and -1 starts a fresh one.
        if (intensity > 0.05f)
        {
            lastSkidId = skidMarkController.AddSkidMark(this.transform.position, this.transform.up, 0.5f, lastSkidId);
        }
        else
            lastSkidId = -1;
    }
}
