/*
 * Shows a progress bar whose value is kept in a view model set as DataContext. Setting
 * ProgressBarValue writes both the named bar and the view model.
 */
using System.Windows;

namespace BrewerUI
{
    internal class ProgressMaskViewModel : ViewModelBase
    {
        private double value_;

        public double ProgressBarValue
        {
            get { return value_; }
            set { value_ = value; OnPropertyChanged("ProgressBarValue"); }
        }
    }

    public partial class ProgressMask
    {
        public ProgressMask()
        {
            DataContext = new ProgressMaskViewModel();
            InitializeComponent();
        }

        public double ProgressBarValue
        {
            get { return ((ProgressMaskViewModel)this.DataContext).ProgressBarValue; }
            set
            {
                // The getter returns the view model's copy, which matches the bar only when the
                // value is set through this property.
                MyProgressBar.Value = value;
                ((ProgressMaskViewModel)this.DataContext).ProgressBarValue = value;
            }
        }
    }
}
