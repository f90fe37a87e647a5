using Architect.Networks;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace Architect.CustomControls
{
    /// <summary>
    /// Interaction logic for LogicalConnector.xaml
    /// </summary>
    public partial class LogicalConnector : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty LinkingPointProperty = DependencyProperty.Register("LinkingPoint", typeof (LinkingPoint), typeof (LogicalConnector), new PropertyMetadata(null));
        public LogicalConnector()
        {
            this.SetCurrentValue(LinkingPointProperty, new LinkingPoint());
            this.InitializeComponent();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public LinkingPoint LinkingPoint
        {
            get { return (LinkingPoint)GetValue(LinkingPointProperty); }
            set { SetValue(LinkingPointProperty, value); }
        }
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// LayoutUpdated fires after any layout pass in the window, not only this ellipse's, so
        /// this handler runs often.
        /// </summary>
        private void ConnectorOrigin_LayoutUpdated(object sender, EventArgs e)
        {
            var position = new Point();

            // The checks short-circuit, so the root point is sought only while the logical view is
            // shown. ActiveProject is used unchecked and must exist.
            if (this.LinkingPoint != null &&
                ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner != null &&
                ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.ShowLogicalNetwork &&
                CommonNetworkBuilder.TryFindRootPoint(this, out position))
            {
                this.LinkingPoint.X = position.X;
                this.LinkingPoint.Y = position.Y;
                // X and Y change in place and the property keeps the same object, so only this
                // raise tells bindings to reread it.
                this.OnPropertyChanged("LinkingPoint");
            }
        }
    }
}
