// Stand-in for the Editor Toolbox inspector attribute MinMaxSlider (editor only): a range slider.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue)
        {
        }
    }
}
