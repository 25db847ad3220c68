/*
 * Routes each irrigator I/O request to one of two devices, the rtu_router or the local IOControl,
 * according to the per-signal source chosen in IOsettings. Every method first tells IOControl
 * which local channel iosettings assigns to that signal, then picks a device. The rtu_router is
 * used only when its source value is selected, the router object exists and ControllerAvailable is
 * true; otherwise the local channel or a fixed fallback answers. Everything is reached through the
 * shared StateMachine on each call, so a settings change takes effect on the next call without
 * rebuilding this object.
 */
using System;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Windows.Forms;
using TALVIDEX.VRI.RtuRouter;

namespace TALVIDEX.VRI
{
    public class IOmatrix
    {
        /// <summary>
        /// Shared object through which every method reaches IOControl, rtu_router, iosettings and
        /// Irrigator; all are read fresh on each call.
        /// </summary>
        public StateMachine stateMachine;

        public IOmatrix(StateMachine sm)
        {
            // Rejecting null here lets every method below dereference stateMachine without its own
            // check.
            if (sm == null)
            {
                throw new ArgumentNullException("sm", "sm is null.");
            }

            this.stateMachine = sm;
        }

        public void SetTravelSpeed(double speed_proportion)
        {
            // Without forcing, the rtu_router receives speed only when a non-percent-based plan is
            // loaded and water is reported on.
            SetTravelSpeed(speed_proportion, false);
        }

        public void SetTravelSpeed(double speed_proportion, bool forceRtuRouterSpeed)
        {
            // Returns without driving anything while IOControl is missing.
            if (stateMachine.IOControl == null)
            {
                return;
            }

            // matrix to set speed
            stateMachine.IOControl.SetSpeedOutput(stateMachine.iosettings.speedOutput);
            // All three conditions must hold; if the router source is selected but the router is
            // null or unavailable, the else-if below does not match either, so no speed is sent
            // beyond the channel selection above. Inside, the router gets speed_proportion only
            // when forced or when a non-percent-based plan is loaded, and only while
            // GetIrrigatingStatus is true, while the local output is set to 1.0 either way.
            // Example: with a VRI_Percent_Based plan and no force, the router is not updated but
            // the local output still reads full speed.
            if (stateMachine.iosettings.speedOutputSource == IOsettings.SpeedOutput.FieldBOSS_VISION && stateMachine.rtu_router != null && stateMachine.rtu_router.ControllerAvailable)
            {
                // there are times when we need to force updates to the sprayers, that is always setting speed to them, so this allows that
                if (forceRtuRouterSpeed || (stateMachine.Irrigator.currentPlan != null && stateMachine.Irrigator.currentPlan.ApplicationType != ApplicationType.VRI_Percent_Based))
                {
                    // if not irrigating, dont allow sprayers to open into a side arm
                    if (GetIrrigatingStatus())
                    {
                        // send to rtu router
                        stateMachine.rtu_router.SetTravelSpeed(speed_proportion);
                    }
                }
                // set to router controller as well - this is bound to an output that is connected to the VFD verson of the move controller
                stateMachine.IOControl.SetTravelSpeed(1.0);
            }
            else if (stateMachine.iosettings.speedOutputSource == IOsettings.SpeedOutput.Output)
            {
                // The Output source passes the proportion straight to the local output; a Disabled
                // source reaches neither branch and leaves speed unset.
                stateMachine.IOControl.SetTravelSpeed(speed_proportion);
            }
        }

        /// <summary>
        /// Picks the reading device the same way SetTravelSpeed picks the driven one, then falls
        /// back on plan type.
        /// </summary>
        public double GetTravelSpeed()
        {
            // matrix to get information
            stateMachine.IOControl.SetSpeedOutput(stateMachine.iosettings.speedOutput); // used only for feedback

            // determine which device to get speed from
            if (stateMachine.iosettings.speedOutputSource == IOsettings.SpeedOutput.FieldBOSS_VISION && stateMachine.rtu_router != null && stateMachine.rtu_router.ControllerAvailable)
            {
                return stateMachine.rtu_router.GetTravelSpeed();
            }
            else
            {
                // if we are irrigating, and we are using a percentage run, use the controller. otherwise use move output
                if (stateMachine.Irrigator.currentPlan != null && stateMachine.Irrigator.currentPlan.ApplicationType != ApplicationType.VRI_Percent_Based)
                {
                    // A loaded non-percent-based plan reads the speed IOControl reports for its
                    // own output.
                    return stateMachine.IOControl.GetTravelSpeed();
                }
                else
                {
                    // get the output directly from the pwm input
                    stateMachine.IOControl.SetInputMode(stateMachine.iosettings.speedInput, IOsettings.InputMode.PWM);
                    // With no plan, or a percent-based plan, the speed input channel is switched
                    // to PWM mode before reading, so the result is the PWM value measured on that
                    // input rather than a commanded value.
                    return stateMachine.IOControl.GetInputPwm(stateMachine.iosettings.speedInput);
                }
            }
        }

        public void SetEndGun1(bool state)
        {
            // matrix to set endgun 1
            stateMachine.IOControl.SetEndgun1Output(stateMachine.iosettings.endgun1Output);
            // On the router path the router switches end gun 1 to state while the local end gun 1
            // output is held on, so the local output no longer follows state.
            if (stateMachine.iosettings.endgun1OutputSource == IOsettings.Endgun1Output.FieldBOSS_VISION && stateMachine.rtu_router != null && stateMachine.rtu_router.ControllerAvailable)
            {
                stateMachine.rtu_router.SetEndGun1(state);  // turn on/off 1.   ACC1
                stateMachine.IOControl.SetEndGun1(true);    // turn on move controller.
            }
            else
            {
                // The fallback covers Output, Disabled and a selected-but-unavailable router
                // alike, so the local channel is driven with state in all of them.
                stateMachine.IOControl.SetEndGun1(state);
            }
        }

        /// <summary>
        /// Same routing as SetEndGun1, using the endgun2 channel and source.
        /// </summary>
        public void SetEndGun2(bool state)
        {
            stateMachine.IOControl.SetEndgun2Output(stateMachine.iosettings.endgun2Output);
            if (stateMachine.iosettings.endgun2OutputSource == IOsettings.Endgun2Output.FieldBOSS_VISION && stateMachine.rtu_router != null && stateMachine.rtu_router.ControllerAvailable)
            {
                stateMachine.rtu_router.SetEndGun2(state);  // turn on/off 2.
                stateMachine.IOControl.SetEndGun2(true);    // turn on move controller.
            }
            else
            {
                stateMachine.IOControl.SetEndGun2(state);
            }
        }

        public TravelDirection GetTravelDirection()
        {
            // matrix to get information
            stateMachine.IOControl.SetDirectionInput(stateMachine.iosettings.directionInput);

            // determine which device to get direction from
            if (stateMachine.iosettings.directionInputSource == IOsettings.DirectionInput.FieldBOSS_VISION && stateMachine.rtu_router != null && stateMachine.rtu_router.ControllerAvailable)
            {
                return stateMachine.rtu_router.GetTravelDirection();
            }
            else
            {
                // The Input source, or a router that is null or unavailable, falls back to the
                // local direction input chosen above.
                return stateMachine.IOControl.GetTravelDirection();
            }
        }

        public IrrigatorMode GetIrrigatorMode()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetModeInput(stateMachine.iosettings.pivotLateralInput);

            // The mode comes only from IOControl, on the channel named by pivotLateralInput; there
            // is no router path.
            return stateMachine.IOControl.GetIrrigatorMode();
        }

        /// <summary>
        /// Also gates rtu_router speed updates in SetTravelSpeed, so changing which source reports
        /// water changes when the router gets speed; each call reselects the local water input
        /// channel as a side effect.
        /// </summary>
        public bool GetIrrigatingStatus()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetIrrigatingInput(stateMachine.iosettings.waterInput);

            // determine which device to get water status from
            if (stateMachine.iosettings.waterStatusSource == IOsettings.WaterStatus.FieldBOSS_VISION && stateMachine.rtu_router != null && stateMachine.rtu_router.ControllerAvailable)
            {
                return stateMachine.rtu_router.GetIrrigatingStatus();
            }
            else if (stateMachine.iosettings.waterStatusSource == IOsettings.WaterStatus.AlwaysOn)
            {
                // AlwaysOn, the default source, reports water without reading any hardware.
                return true;
            }
            else if (stateMachine.iosettings.waterStatusSource == IOsettings.WaterStatus.Analog)
            {
                // Strictly greater than: with the default level 2000.0, a reading of exactly
                // 2000.0 gives false and 2000.1 gives true.
                return (stateMachine.IOControl.GetAnalog(stateMachine.iosettings.waterAnalog) > stateMachine.iosettings.waterAnalogLevel);
            }
            else
            {
                // The Input source, and a router source whose router is null or unavailable, both
                // read the local digital input.
                return stateMachine.IOControl.GetIrrigatingStatus();
            }
        }

        /// <summary>
        /// Channel and sensor type are handed to IOControl before the source is chosen, so a local
        /// reading uses the configured sensor type; the rtu_router call takes neither.
        /// </summary>
        public double GetPressureValue()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetPressureAnalogInput(stateMachine.iosettings.pressureAnalog);

            // inform IOControl what type of sensor we are detecting
            stateMachine.IOControl.SetPressureAnalogSensorType(stateMachine.iosettings.pressureAnalogSensor);

            // determine which device to get pressure from
            if (stateMachine.iosettings.pressureInputSource == IOsettings.PressureInput.FieldBOSS_VISION && stateMachine.rtu_router != null && stateMachine.rtu_router.ControllerAvailable)
            {
                // As with the speed and end-gun paths, a null router falls back to local input.
                return stateMachine.rtu_router.GetPressureValue();
            }
            else
            {
                // Analog and Disabled sources both end here and read the local pressure value.
                return stateMachine.IOControl.GetPressureValue();
            }
        }

        public bool GetRunningStatus()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetRunningInput(stateMachine.iosettings.runningInput);

            // determine where to get the running status
            if (stateMachine.iosettings.runningStatusSource == IOsettings.RunningStatus.FieldBOSS_VISION && stateMachine.rtu_router != null && stateMachine.rtu_router.ControllerAvailable)
            {
                // As with pressure, a null router falls back to the other sources.
                return stateMachine.rtu_router.GetRunningStatus();
            }
            else if (stateMachine.iosettings.runningStatusSource == IOsettings.RunningStatus.NodeCount)
            {
                // we have to have >= 1 valve per 8 nodes, so min node count is nodes/8 + 1
                int minCountNodes = (int)((double)stateMachine.Irrigator.nodes.Count / 8.0 + 1.0);

                // Example: 20 nodes gives 20 / 8 + 1 = 3.5, truncated to 3, so at least 3
                // available nodes are needed; 8 nodes needs 2; with no nodes the threshold is
                // still 1.
                if (stateMachine.Irrigator.AvailableNodeCount() < minCountNodes)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // The Input source, or an unreachable router, reads the local running input.
                return stateMachine.IOControl.GetRunningStatus();
            }
        }

        public InputState GetChemigateState()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetChemigateInput(stateMachine.iosettings.chemigateInput);

            // get appropriate source
            if (stateMachine.iosettings.chemigateInputSource == IOsettings.ChemigateInput.FieldBOSS_VISION && stateMachine.rtu_router.ControllerAvailable)
            {
                // chemigatePivotInput picks which router flag stands for chemigation: ACC1, ACC2,
                // or the router's own chemigating flag.
                if (stateMachine.iosettings.chemigatePivotInput == IOsettings.PivotOutputList.ACC1)
                {
                    if (stateMachine.rtu_router.GetACC1() == false)
                    {
                        return InputState.Off;
                    }
                    else
                    {
                        return InputState.On;
                    }
                }
                else if (stateMachine.iosettings.chemigatePivotInput == IOsettings.PivotOutputList.ACC2)
                {
                    if (stateMachine.rtu_router.GetACC2() == false)
                    {
                        return InputState.Off;
                    }
                    else
                    {
                        return InputState.On;
                    }
                }
                else if (stateMachine.iosettings.chemigatePivotInput == IOsettings.PivotOutputList.CHEM)
                {
                    if (stateMachine.rtu_router.GetChemigating() == false)
                    {
                        return InputState.Off;
                    }
                    else
                    {
                        return InputState.On;
                    }
                }
                else
                {
                    // Reached only when chemigatePivotInput holds a value outside the three named
                    // ones; it reads as Off.
                    return InputState.Off;
                }
            }
            else
            {
                if (stateMachine.iosettings.chemigateInputSource == IOsettings.ChemigateInput.Input)
                {
                    // matrix call
                    if (stateMachine.IOControl.GetChemigate() == false)
                    {
                        return InputState.Off;
                    }
                    else
                    {
                        return InputState.On;
                    }
                }
                else
                {
                    // A Disabled source, and a router source whose router is unavailable, both
                    // land here and report Disabled rather than Off.
                    return InputState.Disabled;
                }
            }
        }

        /// <summary>
        /// Mirrors GetChemigateState with the effluent settings; the CHEM choice reads the router's
        /// chemigating flag here too, so effluent and chemigation can be tied to one router signal.
        /// </summary>
        public InputState GetEffluentState()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetEffluentInput(stateMachine.iosettings.effluentInput);

            // get appropriate source
            if (stateMachine.iosettings.effluentInputSource == IOsettings.EffluentInput.FieldBOSS_VISION && stateMachine.rtu_router.ControllerAvailable)
            {
                if (stateMachine.iosettings.effluentPivotInput == IOsettings.PivotOutputList.ACC1)
                {
                    if (stateMachine.rtu_router.GetACC1() == false)
                    {
                        return InputState.Off;
                    }
                    else
                    {
                        return InputState.On;
                    }
                }
                else if (stateMachine.iosettings.effluentPivotInput == IOsettings.PivotOutputList.ACC2)
                {
                    if (stateMachine.rtu_router.GetACC2() == false)
                    {
                        return InputState.Off;
                    }
                    else
                    {
                        return InputState.On;
                    }
                }
                else if (stateMachine.iosettings.effluentPivotInput == IOsettings.PivotOutputList.CHEM)
                {
                    if (stateMachine.rtu_router.GetChemigating() == false)
                    {
                        return InputState.Off;
                    }
                    else
                    {
                        return InputState.On;
                    }
                }
                else
                {
                    return InputState.Off;
                }
            }
            else
            {
                if (stateMachine.iosettings.effluentInputSource == IOsettings.EffluentInput.Input)
                {
                    // matrix calll
                    if (stateMachine.IOControl.GetEffluent() == false)
                    {
                        return InputState.Off;
                    }
                    else
                    {
                        return InputState.On;
                    }
                }
                else
                {
                    // An unavailable router also falls back here, giving Disabled.
                    return InputState.Disabled;
                }
            }
        }

        /// <summary>
        /// Field-plus inputs have no router path: the configured channel, DISABLED by default, is
        /// passed to IOControl, which supplies the state; the three getters below work the same
        /// way.
        /// </summary>
        public InputState GetFieldPlus1()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetFieldPlus1Input(stateMachine.iosettings.fieldPlus1Input);

            return stateMachine.IOControl.GetFieldPlus1();
        }

        public InputState GetFieldPlus2()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetFieldPlus2Input(stateMachine.iosettings.fieldPlus2Input);

            return stateMachine.IOControl.GetFieldPlus2();
        }

        public InputState GetFieldPlus3()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetFieldPlus3Input(stateMachine.iosettings.fieldPlus3Input);

            return stateMachine.IOControl.GetFieldPlus3();
        }

        public InputState GetFieldPlus4()
        {
            // matrix to get stuff
            stateMachine.IOControl.SetFieldPlus4Input(stateMachine.iosettings.fieldPlus4Input);

            return stateMachine.IOControl.GetFieldPlus4();
        }
    }
}
