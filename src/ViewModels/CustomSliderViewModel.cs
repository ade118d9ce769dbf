/*
 * Wraps a SliderData instance so a view can bind to it. The data is set through the constructor
 * and can be replaced later.
 */
using GalteNo.Models.General;

namespace GalteNo.ViewModels
{
    public class CustomSliderViewModel
    {
        public SliderData SliderData
        {
            get;
            set;
        }
        
        public CustomSliderViewModel(SliderData a_SliderData)
        {
            SliderData = a_SliderData;
        }
    }
}
