using UnityEngine;

/// <summary>
/// Scales a race card by its distance from the centre of the strip.
/// </summary>
public class DragPanelScaler : MonoBehaviour
{
    public int currentCellIndex;
}
