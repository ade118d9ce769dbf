/*
 * Code-behind for a spinner control that uses a SpinnerViewModel as its DataContext. The view
 * model is either created here, passed to the constructor, or swapped in later. Return or Tab in
 * the number box parses the text and pushes it into the view model, which clamps it to its range.
 */
using GalteNo.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalteNo.Views
{
    /// <summary>
    /// Interaction logic for SpinnerView.xaml
    /// </summary>
    public partial class SpinnerView : UserControl
    {
        private SpinnerViewModel m_VM;

        public SpinnerView()
        {
            InitializeComponent();

            m_VM = new SpinnerViewModel();
            DataContext = m_VM;
        }

        public SpinnerView(SpinnerViewModel a_VM)
        {
            InitializeComponent();

            m_VM = a_VM;
            DataContext = m_VM;
        }
        #region Public Methods

        /// <summary>
        /// Resetting DataContext moves the view's bindings to the new view model.
        /// </summary>
        public void SetViewModel(SpinnerViewModel a_VM)
        {
            m_VM = a_VM;
            DataContext = m_VM;
        }

        public SpinnerViewModel GetVM()
        {
            return m_VM;
        }

        #endregion //Public Methods

        #region Events

        /// <summary>
        /// Acts only on Return or Tab, and ignores empty text. Parsed text goes through the view
        /// model's clamping setter, so "250" with Max 100 becomes 100. Text that int.Parse rejects
        /// is caught and leaves the current value unchanged. Handled is set to false, so the key
        /// still takes its normal effect.
        /// </summary>
        private void numValDisplayer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                try
                {
                    if (!string.IsNullOrEmpty(numValDisplayer.Text))
                    {
                        try
                        {
                            m_VM.CurrentValue = int.Parse(numValDisplayer.Text);
                        }
                        catch(Exception)
                        {
                            e.Handled = false;
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    e.Handled = false;
                }
            }
        }

        #endregion //Events
    }
}
