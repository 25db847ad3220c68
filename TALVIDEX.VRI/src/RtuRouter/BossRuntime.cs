/*
 * Holds the control settings and measured readings of one runtime state, and records which
 * settings were changed. Each control setter stores a value and raises its own changed flag only
 * when the new value differs from the stored one. Modified reports whether any flag is raised, and
 * ClearModified lowers all flags without touching values. MergeWith pulls in the settings another
 * instance changed, unless this one changed the same setting itself, so local edits win. The
 * reading fields and rate_conversion_factor have no flag and take no part in any of this.
 */
using System;
namespace TALVIDEX.VRI.RtuRouter
    {
    /// <summary>
    /// Stop (16384) and Forward (16383) are adjacent raw values, so a raw number off by one maps to
    /// the other member. The default of this enum is 0, which is Reverse, not Undefined.
    /// </summary>
    public enum TravelDirection : Int16 { Undefined = -1, Stop = 16384, Forward = 16383, Reverse = 0 }


    public class BossRuntime
        {
        /// <summary>
        /// Every setter in this class works the same way. Assigning the stored value sets no flag
        /// and does not lower a flag already raised. Setting a value and then setting the old value
        /// back leaves the flag raised.
        /// </summary>
        public bool auto_restart
            {
            get
                {
                    return this.b_auto_restart;
                }
            set
                {
                if (this.b_auto_restart!=value)
                    {
                    this.auto_restart_changed = true;
                        b_auto_restart = value;
                    }
                }
            }
        public bool auto_reverse
            {
            get
                {
                return this.b_auto_reverse;
                }
            set
                {
                if (this.b_auto_reverse != value)
                    {
                    this.auto_reverse_changed = true;
                    b_auto_reverse = value;
                    }
                }
            }

        public bool chemigate
            {
            get
                {
                return this.b_chemigate;
                }
            set
                {
                if (this.b_chemigate != value)
                    {
                    this.chemigate_changed = true;
                    b_chemigate = value;
                    }
                }
            }

        public bool acc_1
            {
            get
                {
                return this.b_acc_1;
                }
            set
                {
                if (this.b_acc_1 != value)
                    {
                    this.acc_1_changed = true;
                    b_acc_1 = value;
                    }
                }
            }

        public bool acc_2
            {
            get
                {
                return this.b_acc_2;
                }
            set
                {
                if (this.b_acc_2 != value)
                    {
                    this.acc_2_changed = true;
                    b_acc_2 = value;
                    }
                }
            }

        public bool endgun1
            {
            get
                {
                return this.b_endgun1;
                }
            set
                {
                if (this.b_endgun1 != value)
                    {
                    this.endgun1_changed = true;
                    b_endgun1 = value;
                    }
                }
            }

        public bool endgun2
            {
            get
                {
                return this.b_endgun2;
                }
            set
                {
                if (this.b_endgun2 != value)
                    {
                    this.endgun2_changed = true;
                    b_endgun2 = value;
                    }
                }
            }

        public bool water
            {
            get
                {
                return this.b_water;
                }
            set
                {
                if (this.b_water != value)
                    {
                    // This setter raises pump_changed, not a flag named after water, and Modified
                    // and MergeWith test pump_changed for this setting.
                    this.pump_changed = true;
                    b_water = value;
                    }
                }
            }

        public TravelDirection direction
            {
            get
                {
                return t_direction;
                }
            set
                {
                if (this.t_direction != value)
                    {
                    this.direction_changed = true;
                    t_direction = value;
                    }
                }
            }
        /// <summary>
        /// The initial value is 65535.0 and raises no flag. The setter compares with exact !=, so
        /// assigning NaN always raises the flag, because NaN never equals itself.
        /// </summary>
        private double d_service_stop_degrees = (double)UInt16.MaxValue;
        public double service_stop_degrees
            {
            get
                {
                return d_service_stop_degrees;
                }
            set
                {
                if (d_service_stop_degrees != value)
                    {
                    this.service_stop_degrees_changed = true;
                    d_service_stop_degrees = value;
                    }
                }
            }
        private int i_service_stop_repeat;
        public int service_stop_repeat
            {
            get
                {
                return i_service_stop_repeat;
                }
            set
                {
                if (i_service_stop_repeat != value)
                    {
                    this.service_stop_repeat_changed = true;
                    i_service_stop_repeat = value;
                    }
                }
            }
        /// <summary>
        /// Starts at 1 with no flag raised.
        /// </summary>
        private double d_speed_proportion=1;
        public double speed_proportion
            {
            get
                {
                return d_speed_proportion;
                }
            set
                {
                // Changes of 0.001 or less are dropped, so the value is not stored and no flag is
                // raised. For example, from 1.0, assigning 1.0005 keeps 1.0, while assigning 1.002
                // stores it and raises the flag. A run of small steps each within 0.001 never
                // moves the value, and NaN is never stored because the comparison with NaN is
                // false.
                if (Math.Abs(d_speed_proportion-value) > 0.001)
                    {
                    this.speed_proportion_changed = true;
                    d_speed_proportion = value;
                    }
                }
            }
        private int i_plan_number;
        public int plan_number
            {
            get
                {
                return i_plan_number;
                }
            set
                {
                if (i_plan_number != value)
                    {
                    this.plan_number_changed = true;
                    i_plan_number = value;
                    }
                }
            }
        /// <summary>
        /// Starts at 60 with no flag raised, so a fresh instance reports this value as unchanged.
        /// </summary>
        private int i_cycle_time=60;
        public int cycle_time
            {
            get
                {
                return i_cycle_time;
                }
            set
                {
                if (i_cycle_time != value)
                    {
                    this.cycle_time_changed = true;
                    i_cycle_time = value;
                    }
                }
            }
        /// <summary>
        /// Plain field with no changed flag, so Modified never sees edits to it and MergeWith does
        /// not copy it.
        /// </summary>
        public double rate_conversion_factor;

        
        private bool b_auto_restart;
        private bool b_auto_reverse;
        private bool b_chemigate;
        private bool b_acc_1;
        private bool b_acc_2;
        private bool b_endgun1;
        private bool b_endgun2;
        private bool b_water;
        /// <summary>
        /// Left at its default, so a new instance reads as Reverse with direction_changed false.
        /// </summary>
        private TravelDirection t_direction;

        /// <summary>
        /// These reading fields have no flags. MergeWith does not copy them, and they count toward
        /// Modified only through ShallowCopy, which copies every field.
        /// </summary>
        public double current_position;
        public double voltage;
        public double temperature;
        public PressureDevice pressure_device;
        public double pressure;
        public double current_flow;
        public double total_flow;


        public bool auto_restart_changed;
        public bool auto_reverse_changed;
        public bool chemigate_changed;
        public bool acc_1_changed;
        public bool acc_2_changed;
        public bool endgun1_changed;
        public bool endgun2_changed;
        public bool pump_changed;
        public bool direction_changed;
        public bool service_stop_degrees_changed;
        public bool service_stop_repeat_changed;
        public bool speed_proportion_changed;
        public bool plan_number_changed;
        public bool cycle_time_changed;
        /// <summary>
        /// True as soon as any one setting flag is raised. The readings and rate_conversion_factor
        /// are not part of this check.
        /// </summary>
        public bool Modified
            {
            get
                {
                return auto_reverse_changed || auto_restart_changed || chemigate_changed || acc_1_changed || acc_2_changed || endgun1_changed || endgun2_changed || pump_changed || direction_changed || service_stop_degrees_changed || service_stop_repeat_changed || speed_proportion_changed || plan_number_changed || cycle_time_changed;
                }
            }

        /// <summary>
        /// Only the flags are reset. Values keep whatever the setters last stored, so Modified
        /// stays false until a setter receives a differing value again.
        /// </summary>
        public void ClearModified()
            {
            auto_restart_changed = false;
            auto_reverse_changed = false;
            chemigate_changed = false;
            acc_1_changed = false;
            acc_2_changed = false;
            endgun1_changed = false;
            endgun2_changed = false;
            pump_changed = false;

            direction_changed = false;
            service_stop_degrees_changed = false;
            service_stop_repeat_changed = false;
            speed_proportion_changed = false;
            plan_number_changed = false;
            cycle_time_changed = false;
            }
        /// <summary>
        /// A setting is copied only when r flagged it and this instance did not. The copy goes
        /// through the setters, so this instance's flag rises only if the value actually differs.
        /// For example, if this.water is false and unflagged and r.water is true with pump_changed
        /// raised, this.water becomes true and pump_changed is raised. If r.water were also false,
        /// nothing would be flagged here. A speed_proportion within 0.001 of the current one is not
        /// taken. Passing null throws when the first flag of r is read.
        /// </summary>
        public void MergeWith(BossRuntime r)
            {
            if (r.auto_restart_changed && !this.auto_restart_changed)
                this.auto_restart=r.auto_restart;
            if (r.auto_reverse_changed && !this.auto_reverse_changed)
                this.auto_reverse=r.auto_reverse;
            if (r.chemigate_changed && !this.chemigate_changed)
                this.chemigate = r.chemigate;
            if (r.acc_1_changed && !this.acc_1_changed)
                this.acc_1 = r.acc_1;
            if (r.acc_2_changed && !this.acc_2_changed)
                this.acc_2 = r.acc_2;
            if (r.endgun1_changed && !this.endgun1_changed)
                this.endgun1 = r.endgun1;
            if (r.endgun2_changed && !this.endgun2_changed)
                this.endgun2 = r.endgun2;
            if (r.pump_changed && !this.pump_changed)
                this.water = r.water;

            if (r.direction_changed && !this.direction_changed)
                this.direction = r.direction;
            if (r.service_stop_degrees_changed && !this.service_stop_degrees_changed)
                this.service_stop_degrees = r.service_stop_degrees;
            if (r.service_stop_repeat_changed && !this.service_stop_repeat_changed )
                this.service_stop_repeat = r.service_stop_repeat;
            if (r.speed_proportion_changed && !this.speed_proportion_changed)
                this.speed_proportion = r.speed_proportion;
            if (r.plan_number_changed && !this.plan_number_changed)
                this.plan_number = r.plan_number;
            if (r.cycle_time_changed && !this.cycle_time_changed)
                this.cycle_time = r.cycle_time;
            }
        /// <summary>
        /// MemberwiseClone copies every field, the changed flags included, so the copy reports the
        /// same Modified state as the source. Later setter calls on either object do not change the
        /// other's value-type fields.
        /// </summary>
        public BossRuntime ShallowCopy()
            {
            return (BossRuntime)this.MemberwiseClone();
            }
        }

    }
