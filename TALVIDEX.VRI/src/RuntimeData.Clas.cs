using System.Collections.Generic;
using TALVIDEX.Common.GIS.Objects;

namespace TALVIDEX.VRI
{
    public class RuntimeData
    {
        // state of the application controller
        public State state;

        // mode the application controller is running in
        public IrrigatorMode mode;

        // size of neighbourhood switch node
        public int neighbourTableSize;

        // size of routing information
        public int routingTableSize;

        // positions using GPS
        public Point currentAPosition;
        public Point currentBPosition;

        // current rotation angle
        public double currentAngle;

        // speed of the A node
        public double currentAspeed;

        // speed of the B node calculated after rotation
        public double currentBspeed;

        // the current lateral offset of the span
        public double currentLateralOffset;

        public double currentAverageFlowRate;

        public double currentPressure;

        //The active FieldPlus types that can be shown to the driver
        public List<FieldPlusType> fieldPlusActive;

        public RuntimeData()
        {
            // New instances start in SetupRunOnce state and Pivot mode.
            state = State.SetupRunOnce;
            mode = IrrigatorMode.Pivot;
            neighbourTableSize = 0;
            routingTableSize = 0;

            // Both points are created here so readers need no null check. currentLateralOffset and
            // currentPressure keep their default of 0.
            currentAPosition = new Point();
            currentBPosition = new Point();
            currentAngle = 0;
            currentAspeed = 0;
            currentBspeed = 0;
            currentAverageFlowRate = 0;
            fieldPlusActive = new List<FieldPlusType>();
        }

        public int NetworkSize
        {
            get
            {
                // Sum of both table sizes, which start at 0, so a fresh instance reports 0.
                return neighbourTableSize + routingTableSize;
            }
        }
    }
}
