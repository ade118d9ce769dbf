using System.Linq;

namespace GalteNo.Models.General
{
    /// <summary>
    /// This class is a combo and workaround of the displaying a description of an item that is derived from an enum.
    /// It is meant to be subclassed by a class to give it an enum for the code.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CodeMessageCombo<T>
    {
        public T Code { get; set; }

        public string Message { get; set; }
    }
}
