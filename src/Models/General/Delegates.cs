/*
 * Declares the handler signature for events that carry ParameterEventArgs.
 */
namespace GalteNo.Models.General
{
    public class Delegates
    {
        public delegate void ParameterEventHandler(object sender, ParameterEventArgs e);
    }
}
