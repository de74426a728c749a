/*
 * Spins the egg five turns about local Y over two seconds, then eases it back to identity
 * rotation.
 */
using UnityEngine;

public class EggRotateController : MonoBehaviour {

    const int numberOfTurn = 5;
    const float timeForTornadoEffect = 2f;

    float elapsedTime;
    bool shouldRotate;

    Quaternion wantedRotation;

    public void MakeTornodoEffect()
    {
        shouldRotate = true;
        elapsedTime = 0f;
    }

    public void StopTornadoEffect()
    {
        // Pushing time to the limit sends the next Update into the reset branch, if spinning.
        elapsedTime = timeForTornadoEffect;
    }

    void Update()
    {
        if(shouldRotate)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime < timeForTornadoEffect)
            {
                float rotationToApplyOnEuler = (360 * numberOfTurn * (elapsedTime / timeForTornadoEffect));
                wantedRotation = Quaternion.Euler(0, rotationToApplyOnEuler, 0);
                
            }
            else
            {
                wantedRotation = Quaternion.identity;
                elapsedTime = 0;
                shouldRotate = false;
            }
        }

        // Eases 30% of the remaining gap each frame, so the rotation lags and smooths the target.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, wantedRotation, 0.3f);

    }
}
