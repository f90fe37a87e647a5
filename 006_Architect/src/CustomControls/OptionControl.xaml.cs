using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Architect.BaseObjects.Options;

namespace Architect.CustomControls
{
    /// <summary>
    /// Interaction logic for OptionControl.xaml
    /// </summary>
    public partial class OptionControl : SideControl
    {
        ApplicationContext filterContext;
        CollectionViewSource optionsSource;

        public OptionControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The source is built on first access and the filter attached only then, so it is never
        /// subscribed twice.
        /// </summary>
        public System.ComponentModel.ICollectionView OptionsView
        {
            get
            {
                if (this.optionsSource == null)
                {
                    this.optionsSource = new CollectionViewSource() { Source = ProjectViewsSettings.Instance.OptionsGroups };
                    this.optionsSource.Filter += this.OptionsSource_Filter;
                }

                return this.optionsSource.View;
            }
        }

        public ApplicationContext FilterContext
        {
            get { return this.filterContext; }
            set
            {
                this.filterContext = value;
                // Refresh reruns the filter over every group; without it the list keeps showing
                // the previous context.
                this.OptionsView.Refresh();
            }
        }

        /// <summary>
        /// Only Collapsed and Visible toggle; a Hidden control is left as it is.
        /// </summary>
        public override void ShowOrHide()
        {
            if (Visibility.Equals(Visibility.Collapsed))
            {
                this.Show();
            }
            else if (Visibility.Equals(Visibility.Visible))
            {
                this.Hide();
            }
        }

        public override void Show()
        {
            ArchitectApplication.Instance.ShowOptions = true;
            Visibility = Visibility.Visible;
        }

        public override void Hide()
        {
            Visibility = Visibility.Collapsed;
            ArchitectApplication.Instance.ShowOptions = false;
        }

        private void OptionsSource_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is ApplicationOptionsGroup group)
            {
                e.Accepted = group.Context == this.filterContext;
            }
        }
        }
}
