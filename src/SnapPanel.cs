/*
 * Snaps a dragged panel to the nearest card when it is released, and a fast flick moves it one
 * card further. SetSnapPanel must be called first to provide the spring, the card width and the
 * offset. OnPress records the position and time on press, then on release sets the spring's target
 * to a card position.
 */
using UnityEngine;

public class SnapPanel : MonoBehaviour
{
    private float CellWidth;
    private Transform DraggablePanel;
    private float Offset;
    public int currentCellIndex;
    private bool isPressed;
    private Vector3 localPositionTouchDown;
    private Vector3 localPositionTouchUp;
    private SpringPanel springPanel;
    private float timeTouchDown;
    private float timeTouchUp;
    private const float limitVelocity = 500f;

    private void OnPress(bool isDown)
    {

        // Before SetSnapPanel runs, DraggablePanel is null, so the call is logged and ignored.
        if (!DraggablePanel || !DraggablePanel.gameObject.activeSelf)
        {
            Debug.LogError("Error - No DraggablePanel : from " + transform.name);
            return;
        }
        
        if (isDown)
        {
            timeTouchDown = Time.time;
            localPositionTouchDown = DraggablePanel.localPosition;
            isPressed = true;
        }
        else if (springPanel && (!isDown && isPressed))
        {
            isPressed = false;
            timeTouchUp = Time.time;
            localPositionTouchUp = DraggablePanel.localPosition;
            // Release speed in local units per second, positive when the panel moved left. A move
            // of 150 in 0.2 seconds gives 750, which counts as a flick forward.
            float num = (localPositionTouchDown.x - localPositionTouchUp.x) / (timeTouchUp - timeTouchDown);
            // Rounds to the nearest card, measured from Offset. For example, x = -350 with CellWidth
            // 200 and no offset gives 1.75 + 0.5, which is index 2; right of the first card gives
            // less than 0.
            int index = (int)(((Offset - DraggablePanel.localPosition.x) / CellWidth) + 0.5f);
            if (num > 500f)
            {
                index++;
            }
            else if (num < -500f)
            {
                index--;
            }
            // The index is kept between 0 and 7, so at most eight cards are reachable.
            index = Mathf.Clamp(index, 0, 7);
            // Target x is Offset - index*CellWidth; index 2 with width 200 and no offset gives
            // -400. The spring's y and z are kept.
            springPanel.target = new Vector3(-1 * index * CellWidth + Offset, springPanel.target.y, springPanel.target.z);
            springPanel.strength = 5f;
            springPanel.enabled = true;
        }
    }

    public void SetSnapPanel(SpringPanel springPanelToAttach, float WidthOfCards, float offSet = 0)
    {
        Offset = offSet;
        CellWidth = WidthOfCards;
        springPanel = springPanelToAttach;
        DraggablePanel = springPanel.GetComponent<Transform>();
    }
}
