/*
 * Adds an integer Min, Max and Default to a named parameter.
 */
using System;

namespace GalteNo.Models.HTTPModels
{
    public class NumericParam : Parameter
    {
        public Int32 Min { get; set; }
        public Int32 Max { get; set; }
        public Int32 Default { get; set; }
    }
}
