/*
 * Keeps a bounded, time-stamped list of recent weight readings and reports how far their values
 * spread over a time window, as a percentage. Add stamps each reading with DateTime.Now and drops
 * the oldest once the count exceeds MaxReadings. VarianceAmount finds the first and last readings
 * inside the window with SearchHelper predicates, then compares the minimum and maximum. The list
 * itself is the lock object, so Add, Flush and VarianceAmount can be called from different
 * threads.
 */
using System;
using System.Collections.Generic;

namespace Seagull.Scales
{
    public class WeightTracker
    {
        private const int DefaultMaximumReadings = 100;
        private int _maxReadings;
        private readonly List<WeightPoint> _weightReadings = new List<WeightPoint>();

        public WeightTracker()
        {
            MaxReadings = DefaultMaximumReadings;
        }

        public WeightTracker(int maxReadingsToTrack)
        {
            MaxReadings = maxReadingsToTrack;
        }

        public int MaxReadings
        {
            get { return _maxReadings; }
            // Changing this leaves the readings already held in place, and Add removes at most one
            // reading per call. StartConnection calls Flush before setting it.
            set { _maxReadings = value; }
        }

        internal int NumberOfWeightReadings
        {
            get { return _weightReadings.Count; }
        }

        public void Add(Weight reading)
        {
            lock (_weightReadings)
            {
                _weightReadings.Add(new WeightPoint(reading));
                if (_weightReadings.Count > MaxReadings)
                {
                    _weightReadings.RemoveAt(0);
                }
            }
        }

        public void Flush()
        {
            lock (_weightReadings)
            {
                _weightReadings.Clear();
            }
        }

        /// <summary>
        /// Returns 100 × (max − min) / |max| over the readings stamped within the inclusive window;
        /// for example, 100.0 and 100.5 give 0.4975. It throws ArgumentException if start is not
        /// before end. It throws NotEnoughDataException when at most one reading is held overall or
        /// in the window. It throws NoDataInTimeWindowException when no reading is at or after
        /// start, or none is at or before end.
        /// </summary>
        public double VarianceAmount(DateTime windowStartTime, DateTime windowEndTime, out int windowSampleSize)
        {

            double percentVariance = 0.0;
            double min = Double.MaxValue;
            // Double.MinValue is the most negative double, so any reading replaces it; the window
            // always holds at least two readings by the time the loop runs.
            double max = Double.MinValue;
            windowSampleSize = 0;
            if (windowStartTime.Ticks >= windowEndTime.Ticks)
            {
                throw new ArgumentException("The window start time must be more recent thant he window end time");
            }

            lock (_weightReadings)
            {
                if (_weightReadings.Count <= 1)
                {
                    throw new NotEnoughDataException();
                }
                SearchHelper helper = new SearchHelper(windowStartTime, windowEndTime);
                int firstIndex = _weightReadings.FindIndex(helper.BeginTimePredicate);
                if (firstIndex < 0)
                {
                    throw new NoDataInTimeWindowException();
                }
                // If no reading falls between the bounds, lastIndex comes before firstIndex. For
                // example, readings at times 1 and 5 with a window of 2 to 4 give indexes 1 and 0,
                // a sample size of 0, and NotEnoughDataException.
                int lastIndex = _weightReadings.FindLastIndex(helper.EndTimePredicate);
                if (lastIndex < 0)
                {
                    throw new NoDataInTimeWindowException();
                }
                windowSampleSize = lastIndex - firstIndex + 1;
                if (windowSampleSize <= 1)
                {
                    throw new NotEnoughDataException();
                }

                for (int i = firstIndex; i <= lastIndex; i++)
                {
                    if (_weightReadings[i].WeightReading.Value < min)
                    {
                        min = _weightReadings[i].WeightReading.Value;
                    }
                    if (_weightReadings[i].WeightReading.Value > max)
                    {
                        max = _weightReadings[i].WeightReading.Value;
                    }
                }
            }

            double diff = max - min;
            if (diff > 0.0)
            {
                // With max at zero, the spread is divided by min. For example, readings −2 and 0
                // give 100 × |2 / −2| = 100. Equal readings give a diff of 0 and a result of 0.
                if (max != 0.0)
                {
                    percentVariance = 100.0 * Math.Abs(diff / max);
                }
                else if (min != 0.0)
                {
                    percentVariance = 100.0 * Math.Abs(diff / min);
                }
            }

            return percentVariance;
        }

        //--------------------------------------private types--------------------------------------------
        #region Private Types
        //-----------------------------------------------------------------------------------------------
        private class WeightPoint
        {

            private Weight _weightReading;
            private DateTime _timestamp;

            /// <summary>
            /// The timestamp is taken when the reading is added, not when it was measured.
            /// </summary>
            public WeightPoint(Weight reading)
            {
                _weightReading = reading;
                _timestamp = DateTime.Now;
            }

            public WeightPoint(Weight reading, DateTime timestamp)
            {
                _weightReading = reading;
                _timestamp = timestamp;
            }

            public Weight WeightReading
            {
                get { return _weightReading; }
            }

            public DateTime Timestamp
            {
                get { return _timestamp; }
            }

        }

        /// <summary>
        /// Holds the window bounds so that FindIndex and FindLastIndex can take its methods as
        /// predicates; both bounds are inclusive and compared in ticks.
        /// </summary>
        private class SearchHelper
        {
            private DateTime m_windowStartTime;
            private DateTime m_windowEndTime;

            public SearchHelper(DateTime windowStartTime, DateTime windowEndTime)
            {
                m_windowStartTime = windowStartTime;
                m_windowEndTime = windowEndTime;
            }

            public bool BeginTimePredicate(WeightPoint weightPoint)
            {
                return (weightPoint.Timestamp.Ticks >= m_windowStartTime.Ticks);
            }

            public bool EndTimePredicate(WeightPoint weightPoint)
            {
                return (weightPoint.Timestamp.Ticks <= m_windowEndTime.Ticks);
            }
        }
        //-----------------------------------------------------------------------------------------------
        #endregion
    }
}
