/*
 * Runs the in-game clock and the day-night cycle from real time and stores the current day phase
 * on the loaded preset. InitLogics converts the cycle length to seconds, places the clock at the
 * preset's start time, seeds the gradient ramp, computes the phase boundaries, and raises the
 * phase-changed event if the phase differs from the last one recorded. MUpdate repeats the clock,
 * ramp, boundaries and phase steps each frame while the module is active and the preset enables
 * the cycle. At each in-game midnight it advances the weekday, week and month counters, and it
 * resets the owner's TEV call flags when any TEV is active.
 */
using System.Text;
using UnityEngine;

namespace DalvoDor.EGSystem
{
    [System.Serializable]
    public class EGTimeModule : EGModule
    {
        public EGTimeModule ()
        {
        }

        #region Module Data
        private const float SECOND = 1f ;
        private const float MINUTE = 60f ;
        private const float HOUR = 3600f ;
        private const float DAY = 86400f;
        private const float WEEK = 604800f ;
        private const float MONTH = 2.4192e+6f;


        /// <summary>
        /// Hour computed from cycle progress shifted by the dawn offset. For non-negative offsets
        /// it stays within 1 to 24.
        /// </summary>
        private float _TimeZoneHour ;

        /// <summary>
        /// In-game hours per real second, for example 24/1440 = 1/60 for a 24-minute cycle.
        /// </summary>
        private float inGameClockHourTick ;
        private float _inGameClockHour;

        /// <summary>
        /// In-game minutes per real second, which is 60 times the hour tick: 1 for a 24-minute
        /// cycle.
        /// </summary>
        private float _inGameClockMinutesTick ;
        private float _inGameClockMinutes;


        private float _dayInPercentage;

        /// <summary>
        /// Incremented at each in-game midnight; ClockSetup leaves it unchanged.
        /// </summary>
        private int _daysCount;
        private int _weekCount = 1;
        private int _monthCount = 1;

        // Day-Cycle events times.
        private float _dayCycleInSeconds ;
        /// <summary>
        /// Seconds into the current cycle, from 0 up to _dayCycleInSeconds, advanced by
        /// Time.deltaTime.
        /// </summary>
        private float _cycleTimeNow ;
        private float _dawnTime;
        private float _dayTime;
        private float _duskTime;
        private float _eveningTime;
        private float _nighTime;
        private float _noonTime;
        private float _quarterDay;

        private float latitudeOffset;

        /// <summary>
        /// Starts at the enum's default value, so the init check raises the event whenever the
        /// first computed phase differs from that default.
        /// </summary>
        private EGPreset.DayPhases lastDayPhase;
        #endregion

        #region Init Functions
        public void OnEnable ()
        {
            InitModuleInfos ( "Time" ,
                             0 ,
                             null ,
                             BuildDescription () ,
                             EGModule.ModuleType.Primary ,
                             0.3f );
        }

        public override void InitModuleInfos ( string pName , int pID , Sprite pIcon , string pDescription , ModuleType mType , float ScriptRevisionNumber )
        {
            base.InitModuleInfos ( pName , pID , pIcon , pDescription , mType , ScriptRevisionNumber );
        }

        public override void InitLogics ( EGEngine pOwner )
        {
            base.InitLogics ( pOwner );

            IsActive = true;

            // Must come before ClockSetup, which divides by this length. A DayCycleInMinutes of 24
            // gives 1440 seconds.
            _dayCycleInSeconds = MLoadedPreset.DayCycleInMinutes*MINUTE;

            ClockSetup (); // Set Cycle Start Time..

            // Runs after ClockSetup because the ramp is seeded from _cycleTimeNow, and before the
            // phase steps.
            TimeRampStepsUniversal(false);
            SeasonalCorrections ();

            DayPhasesSetup ();
            DayPhases ();

            if ( lastDayPhase != MLoadedPreset.currentDayPhase )
            {
                lastDayPhase = MLoadedPreset.currentDayPhase;
                EGEvents.Instance.TrigDayPhaseChanged ( lastDayPhase );
            }
        }

        private string BuildDescription ()
        {
            var strB = new StringBuilder ();

            strB.AppendLine ( "Scene Time Modes allow to switch, back and forth, from static ( no time-cycle ) to day-night cycle at any time, even in play mode.\n" );

            strB.AppendLine ( "The DayCycleInMinutes indicates the length of a 0-24 cycle in real minutes. Even if we can change this at any time, it would be good to decide the duration from the start of our day-night cycle before starting to edit a presets.\n" );

            strB.AppendLine ( "Changing the Latitude we can adjust the offset for Dawn and Dusk and, accordingly, the day-time and night-time durations.\n" );

            strB.AppendLine ( "The Time module will be extendend in a future patch to allow more control over the day-night cycle features." );

            return strB.ToString ();
        }
        #endregion

        #region Update Functions
        /// <summary>
        /// Changes only the preset's start time. The running clock and cycle time keep their values
        /// until ClockSetup runs again.
        /// </summary>
        public void MidNight ()
        {
            MLoadedPreset.CycleStartTime = 0f;
        }
        public void MUpdate ()
        {
            // With the cycle off, the clock, ramp and phase stay frozen at their last values.
            if ( IsActive && MLoadedPreset.DayNightCycle )
            {
                ClockUpdate ();
                TimeRampStepsUniversal ( true );
                DayPhasesSetup ();

                DayPhases ();

                if ( lastDayPhase != MLoadedPreset.currentDayPhase )
                {
                    lastDayPhase = MLoadedPreset.currentDayPhase;
                    EGEvents.Instance.TrigDayPhaseChanged ( lastDayPhase );
                }
            }
        }
        #endregion

        #region Internal Logics - Functions
        public void ClockSetup ()
        {
            // Both ticks derive from the cycle length, so a zero DayCycleInMinutes leaves no
            // finite rate.
            inGameClockHourTick = 24f / _dayCycleInSeconds;
            _inGameClockHour = 0f;

            _inGameClockMinutesTick = inGameClockHourTick * MINUTE;
            _inGameClockMinutes = 0f;

            // Converts the start hour into cycle seconds, for example 6.5 / (1/60) = 390 seconds
            // in a 1440-second cycle.
            _cycleTimeNow = MLoadedPreset.CheckedCycleStartTime / inGameClockHourTick;

            _inGameClockMinutes = MLoadedPreset.CheckedCycleStartMinutes;
            // The hour holds whole numbers only, which lets ClockUpdate compare it with 12
            // exactly.
            _inGameClockHour = Mathf.Floor ( MLoadedPreset.CheckedCycleStartTime );          
            _weekCount = MLoadedPreset.WeekCount;              
        }

        private void ClockUpdate ()
        {
            _cycleTimeNow += Time.deltaTime;

            _inGameClockMinutes += _inGameClockMinutesTick*Time.deltaTime;

            // Rolls minutes into the hour at most once per frame and keeps the excess, for example
            // 60.4 becomes 0.4 and the hour steps by one.
            if ( _inGameClockMinutes > 59.9999f )
            {
                _inGameClockMinutes -= MINUTE ;
                _inGameClockHour++;
            }

            if ( _inGameClockHour >= 24f ) // Midnight
            {
                _inGameClockHour -= 24;
                _daysCount++;

                // Weekdays step in enum order up to Saturday. Saturday wraps to Sunday and
                // increments the preset's week count, which is copied into _weekCount.
                if ( MLoadedPreset.Today != EGPreset.DaysOfWeek.Saturday )
                {
                    MLoadedPreset.Today++;

                    if ( Owner.Settings.DebugModules ) Debug.Log ( Name + "Today : " + MLoadedPreset.Today );
                }
                else
                {
                    MLoadedPreset.Today = EGPreset.DaysOfWeek.Sunday;                 

                    _weekCount = ++MLoadedPreset.WeekCount;                  

                    if ( Owner.Settings.DebugModules ) Debug.Log ( Name + "Sunday Week: " + _weekCount );
                }

                // Four weeks make a month. Week 5 resets to 1 in this module and in the preset's
                // checked count and advances the month, which wraps after 12.
                if ( _weekCount > 4 )
                {
                    _weekCount = MLoadedPreset.CheckedWeekCount = 1;
                    _monthCount++;
                }

                if ( _monthCount > 12 )
                {
                    _monthCount = 1;
                }

                if ( MLoadedPreset.TEV1_isActive || MLoadedPreset.TEV2_isActive ||
                    MLoadedPreset.TEV3_isActive || MLoadedPreset.TEV4_isActive )
                {
                    Owner.EventsModule.ResetTEVsCallsFlags ();
                }
            }

            // True for the whole first in-game minute of hour 12, so the moon phase call repeats
            // every frame in that minute. With a 24-minute cycle at 60 frames per second, that is
            // about 60 calls.
            if ( _inGameClockHour == 12f && _inGameClockMinutes < 1f )
            {
                if ( Owner.Settings.DebugModules ) Debug.Log ( "Time Module Info: Moon Phase Changed. WeekCount : " + _weekCount );
                Owner.CelestialBodiesModule.MoonPhase ( _weekCount );
            }

            // Subtracts one cycle length instead of resetting to zero, so the overshoot carries
            // into the next cycle.
            if ( _cycleTimeNow > _dayCycleInSeconds )
                _cycleTimeNow -= _dayCycleInSeconds;

            // Example: 390 of 1440 seconds is 6.5 hours, the ceiling is 7, a zero dawn offset
            // keeps 7, and the +1 yields 8.
            _TimeZoneHour = (int)( ( Mathf.Ceil ( (_cycleTimeNow/_dayCycleInSeconds)*24f ) + MLoadedPreset.DawnOffsetBySeason ) % 24f ) + 1;          
        }

        private void SeasonalCorrections ()
        {
        }

        private void DayPhasesSetup ()
        {
            // Boundaries for a 1440-second cycle with zero offsets, in cycle seconds: dawn 360,
            // day 450, noon 720, dusk 1080, evening 1170, night 1530. Offsets are in hours and are
            // turned into seconds by dividing by the hour tick, so a dawn offset of 0.5 moves dawn
            // to 390.
            _quarterDay = _dayCycleInSeconds*0.25f;
           
            _dawnTime = _quarterDay + MLoadedPreset.DawnOffsetBySeason / inGameClockHourTick;
            _dayTime = _dawnTime + _quarterDay*0.25f;
            _noonTime = _dayCycleInSeconds/2;
            _duskTime = _noonTime + _quarterDay + MLoadedPreset.DuskOffsetBySeason / inGameClockHourTick;

            _eveningTime = _duskTime + _quarterDay*0.25f;
            // Night start is evening plus a quarter day and can lie past the cycle length, as 1530
            // > 1440 shows above. In that case Evening lasts until the wrap, after which the
            // 0-to-dawn branch reports Night.
            _nighTime = _eveningTime + _quarterDay;
        }

        private void DayPhases()
        {
            // The ranges are half-open and checked in order; the first branch that matches wins.
            if ( _cycleTimeNow >= _dawnTime && _cycleTimeNow < _dayTime )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Dawn;
            }
            else if ( _cycleTimeNow >= _dayTime && _cycleTimeNow < _noonTime )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Day;
            }
            else if ( _cycleTimeNow >= _noonTime && _cycleTimeNow < _duskTime )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Noon;
            }
            else if ( _cycleTimeNow >= _duskTime && _cycleTimeNow < _eveningTime )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Dusk;
            }
            else if ( _cycleTimeNow >= _eveningTime && _cycleTimeNow < _nighTime )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Evening;
            }
            else if ( _cycleTimeNow >= _nighTime )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Night;
            }
            else if ( _cycleTimeNow == _nighTime )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Night;
            }
            else if ( _cycleTimeNow >= 0 && _cycleTimeNow < _dawnTime )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Night;
            }
            else if ( _cycleTimeNow == _dayCycleInSeconds/2 )
            {
                MLoadedPreset.currentDayPhase = EGPreset.DayPhases.Noon;
            }
        }

        public float TimeRampModifierUniversal;
        private float timeRampStepsUniversal;
        /// <summary>
        /// The ramp is the cycle position as a fraction from 0 to 1, for gradient keyframes. Init
        /// seeds it from _cycleTimeNow, for example 390/1440 ≈ 0.271, and each update adds
        /// deltaTime divided by the cycle length.
        /// </summary>
        private void TimeRampStepsUniversal(bool update) // For the keyframe values of the gradients..
        {
            if (update)
            {
                TimeRampModifierUniversal += timeRampStepsUniversal * Time.deltaTime;
            }
            else
            {
                TimeRampModifierUniversal = 0f;
                timeRampStepsUniversal = 1f / _dayCycleInSeconds;
                TimeRampModifierUniversal += timeRampStepsUniversal * _cycleTimeNow;
            }

            // Wraps values past 1 by subtracting one and snaps tiny values to 0.
            if ( TimeRampModifierUniversal > 1f ) TimeRampModifierUniversal--;
            if ( TimeRampModifierUniversal < 0.00001f ) TimeRampModifierUniversal = 0f;
            
        }
        #endregion


        #region Getters Setters
        public float DayCycleInSeconds
        {
            get {  return _dayCycleInSeconds; }
        }

        public float CurrentCycleTime
        {
            get { return _cycleTimeNow; }
            // Setting this moves only the cycle position; the hour and minute fields keep their
            // values.
            set { _cycleTimeNow = value; }
        }

        public float InGameClockHour
        {
            get { return _inGameClockHour; }
        }

        public float InGameClockMinutes
        {
            get { return _inGameClockMinutes; }
        }

        public float InGameClockHourTicks
        {
            get { return inGameClockHourTick;}
        }

        #region Day Times
        public float DawnTime
        {
            get { return _dawnTime; }
        }

        public float DayTime
        {
            get { return _dayTime; }
        }

        public float NoonTime
        {
            get {  return _noonTime; }
        }

        public float DuskTime
        {
            get { return _duskTime; }
        }

        public float EveningTime
        {
            get { return _eveningTime; }
        }

        public float NightTimeStart
        {
            get { return _nighTime; }
        }

        public float DawnTimeKeyFrame
        {
            // Each keyframe getter gives its boundary as a fraction of the cycle, for example dawn
            // 360/1440 = 0.25.
            get { return _dawnTime/_dayCycleInSeconds; }
        }

        public float DayTimeKeyFrame
        {
            get { return _dayTime/_dayCycleInSeconds; }
        }

        public float NoonTimeKeyFrame
        {
            get { return _noonTime/_dayCycleInSeconds; }
        }

        public float DuskTimeKeyFrame
        {
            get { return _duskTime/_dayCycleInSeconds; }
        }

        public float EveningKeyFrame
        {
            get { return _eveningTime / _dayCycleInSeconds; }
        }

        public float NightTimeKeyFrame
        {
            get { return _nighTime/_dayCycleInSeconds; }
        }

        public float QuarterDay
        {
            // Returns a fraction rather than seconds: 0.25 for any non-zero cycle length.
            get { return _quarterDay/_dayCycleInSeconds; }
        }
        #endregion

        public int Week
        {
            get { return _weekCount; }
        }

        public int Month
        {
            get { return _monthCount; }
        }

        public float GetDayProgress
        {
            get { return _cycleTimeNow/_dayCycleInSeconds; }
        }

        public float GetDayInPercentage
        {
            get
            {
                // Rounds to a whole percent, for example 390/1440 × 100 ≈ 27.08 gives 27.
                _dayInPercentage = _cycleTimeNow/_dayCycleInSeconds*100;
                _dayInPercentage = Mathf.Round ( _dayInPercentage );

                return _dayInPercentage;
            }
        }
        
        public float GetUniversalKeyTime 
        {
            get { return _cycleTimeNow / _dayCycleInSeconds; }
        }
        #endregion
    }
}
