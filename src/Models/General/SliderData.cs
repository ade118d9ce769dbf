/*
 * Extends SpinnerData with a step size, passing the minimum, maximum and default to the base
 * constructor.
 */
using System;

namespace GalteNo.Models.General
{
    public class SliderData : SpinnerData 
    {
        public int Step { get; set; }

        public SliderData(Int32 a_Min, Int32 a_Max, Int32 a_Default, Int32 a_Step) : base(a_Min, a_Max, a_Default)
        {
            Step = a_Step;
        }
    }
}
