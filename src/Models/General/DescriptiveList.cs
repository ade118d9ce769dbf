using System.Collections.Generic;

namespace GalteNo.Models.General
{
    /// <summary>
    /// This class provides functionality for to be able to provide a string.Empty if there are no elements in the collection or the ToString() of the 0 element in the collection.
    /// This provides the ability to display a description to the rapid swtich interface when there are elements or not.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DescriptiveList<T> : List<T>
    {
        public override string ToString()
        {
            if (Count == 0)
            {
                return string.Empty;
            }

            // Throws if the first element is null.
            return this[0].ToString();
        }
    }
}
