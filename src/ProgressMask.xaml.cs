using System.Windows;

namespace BrewerUI
{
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
                MyProgressBar.Value = value;
                ((ProgressMaskViewModel)this.DataContext).ProgressBarValue = value;
            }
        }
    }
}
