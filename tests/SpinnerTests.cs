/*
 * Checks SpinnerViewModel's step commands, its clamping and its change events, and the stricter
 * range check in SpinnerData.
 */
using System;
using GalteNo.Models.General;
using GalteNo.ViewModels;
using Xunit;

namespace GalteNo.Tests
{
    public class SpinnerTests
    {
        [Fact]
        public void CommandsStepWithinTheBoundsAndReportEachChange()
        {
            // The arguments are minimum 0, maximum 2 and start value 1, as the steps below show:
            // one step up reaches 2 and two steps down reach 0.
            SpinnerViewModel l_VM = new SpinnerViewModel(new SpinnerData(0, 2, 1));
            int l_Changes = 0;
            l_VM.ValueChanged += (s, e) => l_Changes++;

            Assert.True(l_VM.IncreaseValueCmd.CanExecute(null));
            l_VM.IncreaseValueCmd.Execute(null);
            Assert.Equal(2, l_VM.CurrentValue);
            Assert.False(l_VM.IncreaseValueCmd.CanExecute(null));

            l_VM.DecreaseValueCmd.Execute(null);
            l_VM.DecreaseValueCmd.Execute(null);
            Assert.Equal(0, l_VM.CurrentValue);
            Assert.False(l_VM.DecreaseValueCmd.CanExecute(null));
            Assert.True(l_VM.IncreaseValueCmd.CanExecute(null));
            // Three steps ran, one up and two down, and each raised ValueChanged once.
            Assert.Equal(3, l_Changes);
        }

        [Fact]
        public void ValuesOutsideTheRangeAreClamped()
        {
            // The default spinner's range is 0 to 100: 120 is clamped to 100 and -5 to 0, and
            // neither throws.
            SpinnerViewModel l_VM = new SpinnerViewModel();
            l_VM.CurrentValue = 120;
            Assert.Equal(100, l_VM.CurrentValue);
            l_VM.CurrentValue = -5;
            Assert.Equal(0, l_VM.CurrentValue);
        }

        [Fact]
        public void SpinnerDataRefusesValuesOutOfRange()
        {
            SpinnerData l_Data = new SpinnerData(0, 10, 5);
            // Both bounds are inclusive: 10 is accepted, while 11 and -1 throw and leave the value
            // at 10.
            l_Data.CurrentValue = 10;
            Assert.Throws<ArgumentOutOfRangeException>(() => l_Data.CurrentValue = 11);
            Assert.Throws<ArgumentOutOfRangeException>(() => l_Data.CurrentValue = -1);
            Assert.Equal(10, l_Data.CurrentValue);
        }
    }
}
