using UnityEngine;

/// <summary>
/// Scales a race card by how far its cell is from the centre of the scrolled strip: full size in
/// the centre, smaller one cell or more away.
/// </summary>
public class DragPanelScaler : MonoBehaviour
{
    public int currentCellIndex;
    public float CenterScale = 1.15f;
    public float SideScale = 0.9f;

    /// <summary>
    /// The strip's snap offset, as CharacterSelectionPanel and SnapPanel use it.
    /// </summary>
    private const float SnapOffset = -70f;

    void Update()
    {
        var panel = GetComponentInParent<SpringPanel>();
        if (panel == null)
        {
            return;
        }
        float distance = Mathf.Abs(currentCellIndex * CharacterSelectionPanel.CellWidth + panel.transform.localPosition.x - SnapOffset);
        transform.localScale = Vector3.one * Mathf.Lerp(CenterScale, SideScale, distance / CharacterSelectionPanel.CellWidth);
    }
}
