/*
 * Fades a crack overlay in on the egg's second material as health drops, recomputing its alpha on
 * each health-change event.
 */
using UnityEngine;

public class EggCrackHandler : MonoBehaviour
{
    public MeshRenderer MeshToCrack;
    public EggController controller;
    Material CrackEggMaterial;
    int currentCrackLevel;
    float HealthToReachFullCrack = 20f;
    void Start()
    {
        controller.HealthChanged += CheckCracks;
        CrackEggMaterial = MeshToCrack.materials[1];
        SetCrack(0);
        CrackEggMaterial.mainTextureOffset = new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f));
    }
    void CheckCracks()
    {
        float currHeal = controller.Health;
        // Health 60 with MaxHealth 100 gives 1 - 40/80 = 0.5; health at or below 20 clamps to full
        // crack.
        SetCrack(1 - ((currHeal - HealthToReachFullCrack) / (controller.MaxHealth - HealthToReachFullCrack)));
    }
    void SetCrack(float alphaColor)
    {
        alphaColor = Mathf.Clamp01(alphaColor);

        CrackEggMaterial.color = new Color(1, 1, 1, alphaColor);

    }
}
