/*
 * Stores a time point's time and the perform length it is measured against, and derives a
 * normalized time from the two; the runtime setting copies both values once at init.
 */
using System;
using UnityEngine;
using Serializable = System.SerializableAttribute;
using NonSerialized = System.NonSerializedAttribute;
using UnityEngine.Scripting;

using ObjectModel = System.Collections.ObjectModel;
using UnityEngine.Serialization;
using Utility.SettingSystem;

namespace Utility.GameSystem.PerformerSystem
{
    [Serializable]
    public class PerformTimePointSettingObject : SettingObject<PerformTimePointSetting>
    {
        public float time;
        /// <summary>
        /// Written by PerformSetting.OnInit from the perform's length before the time point setting
        /// is built.
        /// </summary>
        public float length;

        /// <summary>
        /// Undefined for a length of 0 or positive infinity: the getter returns NaN and the setter
        /// leaves time unchanged. With length 2, time 0.5 reads as 0.25, and setting 0.75 stores a
        /// time of 1.5.
        /// </summary>
        public float NormalizedTime
        {
            get
            {
                var len = length;

                if (len == 0 || len == float.PositiveInfinity)
                {
                    return float.NaN;
                }
                else
                {
                    return time / length;
                }
            }
            set
            {
                var len = length;
                if (len != 0 && len != float.PositiveInfinity)
                {
                    time = value * length;
                }
            }
        }
    }

    public class PerformTimePointSetting : Setting<PerformTimePointSettingObject>
    {
        public float Time { get; private set; }
        public float NormalizedTime { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();

            Time = SettingObject.time;
            NormalizedTime = SettingObject.NormalizedTime;
        }
    }
}
