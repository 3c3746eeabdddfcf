/*
 * Immutable payload for WeightUpdated: the published net weight, the tare, whether the reading was
 * judged stable, and which weight command the poller was using. ScaleCommunicator builds a new
 * instance for each handler. Weight and tare are both null when the watchdog reports that replies
 * stopped.
 */
using System;

namespace Seagull.Scales
{
    public class WeightUpdatedEventArgs : EventArgs
    {
        private Weight m_weight;
        private Weight m_tareWeight;
        private bool m_stable;
        private WeightCommandType m_weightCommandType;

        public WeightUpdatedEventArgs(Weight weight,
                                      Weight tareWeight,
                                      bool stable,
                                      WeightCommandType weightCommandType)
        {
            m_weight = weight;
            m_tareWeight = tareWeight;
            m_stable = stable;
            m_weightCommandType = weightCommandType;
        }

        public Weight Weight
        {
            get
            {
                return m_weight;
            }
        }

        public Weight TareWeight
        {
            get
            {
                return m_tareWeight;
            }
        }

        public bool Stable
        {
            get
            {
                return m_stable;
            }
        }

        /// <summary>
        /// StableWeight means stability came from the scale's stable command rather than from the
        /// PC-side spread test.
        /// </summary>
        public WeightCommandType WeightCommandType
        {
            get
            {
                return m_weightCommandType;
            }
        }
    }
}
