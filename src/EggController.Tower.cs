/*
 * Holds two private helpers nested in the egg controller: a pooled record pairing a position with
 * a time, and a table of touch and egg-state flags with timestamps. GetInstance takes the record
 * from a shared stack and fills it, and Recycle returns it for reuse. The table keys fixed-size
 * arrays by enum value, so each touchable kind and each egg state has one flag and one Time.time
 * stamp.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class EggController
{
    private class TimeStampedPosition
    {
        /// <summary>
        /// Shared by every instance. The 50 only presizes the stack, which grows past that as
        /// objects are recycled.
        /// </summary>
        private static readonly Stack<TimeStampedPosition> Pool = new Stack<TimeStampedPosition>(50);

        public Vector3 position;
        public float timeStamp;

        /// <summary>
        /// Reuses a pooled object if one exists, otherwise allocates a new one. Both fields are
        /// overwritten, so values from an earlier use are not carried over.
        /// </summary>
        public static TimeStampedPosition GetInstance(Vector3 pos, float time)
        {
            TimeStampedPosition tsp;
            if (Pool.Count == 0)
            {
                tsp = new TimeStampedPosition();
            }
            else
            {
                tsp = Pool.Pop();
            }

            tsp.timeStamp = time;
            tsp.position = pos;
            return tsp;
        }

        public void Recycle()
        {
            Pool.Push(this);
        }
    }

    private class TouchStateOptions
    {
        public enum TouchableType
        {
            Ground,
            Egg,
            Border,
            InputForJump,
            NaN
        }

        private readonly bool[] hasTouched;
        private readonly float[] timeAtTouch;
        private readonly bool[] isInState;
        private readonly float[] timeAtStateChange;

        public TouchStateOptions()
        {
            // NaN is the last member, so its value is the count of real members: 4 touch kinds and
            // 7 egg states. Passing NaN itself to any method here would index out of range.
            hasTouched = new bool[(int) TouchableType.NaN];
            timeAtTouch = new float[(int) TouchableType.NaN];
            isInState = new bool[(int) EggState.NaN];
            timeAtStateChange = new float[(int) EggState.NaN];
        }

        public bool hasTouchedGround
        {
            get { return hasTouched[(int) TouchableType.Ground]; }
        }

        public bool hasTouchedEgg
        {
            get { return hasTouched[(int) TouchableType.Egg]; }
        }

        public bool hasTouchedBorder
        {
            get { return hasTouched[(int) TouchableType.Border]; }
        }

        public float timeForJumpTouch
        {
            get { return timeAtTouch[(int) TouchableType.InputForJump]; }
        }

        public void Touched(TouchableType type)
        {
            hasTouched[(int) type] = true;
            timeAtTouch[(int) type] = Time.time;
        }

        /// <summary>
        /// Clears only the flag. The last touch time stays, so timeForJumpTouch still reports it.
        /// </summary>
        public void TouchReset(TouchableType type)
        {
            hasTouched[(int) type] = false;
        }

        public void TouchResetAll()
        {
            for (int i = 0; i < (int) TouchableType.NaN; i++)
            {
                TouchReset((TouchableType) i);
            }
        }

        public void StateChange(EggState state)
        {
            isInState[(int) state] = true;
            timeAtStateChange[(int) state] = Time.time;
        }

        /// <summary>
        /// Ending a state also restamps its time, so TimeForState returns the latest entry or exit.
        /// </summary>
        public void StateEnd(EggState state)
        {
            isInState[(int) state] = false;
            timeAtStateChange[(int) state] = Time.time;
        }

        public float TimeForState(EggState state)
        {
            return timeAtStateChange[(int) state];
        }

        public override string ToString()
        {
            return "hasTouchedGround: (" + timeAtTouch[0] + ") " + hasTouchedGround + " ,hasTouchedEgg: (" +
                   timeAtTouch[1] + ") " + hasTouchedEgg + " ,hasTouchedBorder: (" + timeAtTouch[2] + ") " +
                   hasTouchedBorder + " ,On Ground Last Time : (" + timeAtStateChange[0] + ")  ,On First Air Last Time : (" +
                   timeAtStateChange[2] + ")  ," +
                   "On Second Air Last Time : (" + timeAtStateChange[3] + ")  ,Time " + Time.time;
        }
    }
}
