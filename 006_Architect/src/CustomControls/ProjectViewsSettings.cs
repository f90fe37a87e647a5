using Architect.BaseObjects.Options;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Architect.CustomControls
{
	public class ProjectViewsSettings : INotifyPropertyChanged
	{
		static ProjectViewsSettings instance;

		public event PropertyChangedEventHandler PropertyChanged;

		ObservableCollection<ApplicationOptionsGroup> optionsGroups;
		HorizontalAlignment architectureItemsAlignment;
		ItemsSize topologyItemsSize;

		/// <summary>
		/// Created on first access and shared by every view that reads these settings.
		/// </summary>
		public static ProjectViewsSettings Instance => instance
			?? (instance = new ProjectViewsSettings());

		public ObservableCollection<ApplicationOptionsGroup> OptionsGroups => optionsGroups
			?? (optionsGroups = new ObservableCollection<ApplicationOptionsGroup>());

		public HorizontalAlignment ArchitectureItemsAlignment
		{
			get => architectureItemsAlignment;
			set
			{
				var previous = architectureItemsAlignment;
				architectureItemsAlignment = value;

				// Notifies only on a real change, so assigning the current value raises nothing.
				if (previous != architectureItemsAlignment)
					OnPropertyChanged(nameof(ArchitectureItemsAlignment));
			}
		}

		public ItemsSize TopologyItemsSize
		{
			get => topologyItemsSize;
			set
			{
				var previous = topologyItemsSize;
				topologyItemsSize = value;

				if (previous != topologyItemsSize)
					OnPropertyChanged(nameof(TopologyItemsSize));
			}
		}

		/// <summary>
		/// A group is added only if none with the same OptionsGroup exists, so repeated calls keep
		/// the existing options but still apply the passed values.
		/// </summary>
		internal void Initialize(HorizontalAlignment architectureItemsAlignment, ItemsSize topologyItemsSize)
		{
			AddGroup(OptionsGroup.Levels, ApplicationContext.AutomationArchitecture, LevelsOptions());
			AddGroup(OptionsGroup.TopologyItems, ApplicationContext.AssetManagement, TopologyOptions());

			void AddGroup(OptionsGroup group, ApplicationContext context, System.Collections.Generic.IEnumerable<ApplicationOption> options)
			{
				if (!OptionsGroups.Any(option => option.Group == group))
					AsyncProvider.RunInUIThread(() => OptionsGroups.Add(new ApplicationOptionsGroup(group, context, options)));
			}

			// As an iterator, this creates the option and hooks ValueChanged only when the
			// sequence is enumerated, and again on each enumeration.
			System.Collections.Generic.IEnumerable<ApplicationOption> LevelsOptions()
			{
				var levelsAlignment = new LevelsAlignment { Value = architectureItemsAlignment };
				levelsAlignment.ValueChanged += LevelsAlignment_ValueChanged;
				yield return levelsAlignment;
			}

			System.Collections.Generic.IEnumerable<ApplicationOption> TopologyOptions()
			{
				var itemsSize = new AssetManagementItemsSize { Value = topologyItemsSize };
				itemsSize.ValueChanged += AssetsItemsSize_ValueChanged;
				yield return itemsSize;
			}

			// On a first call with Left, the default alignment, no PropertyChanged is raised.
			ArchitectureItemsAlignment = architectureItemsAlignment;
			TopologyItemsSize = topologyItemsSize;
		}

		protected virtual void OnPropertyChanged(string name)
		{
			// The notification is passed through AsyncProvider.RunInUIThread rather than raised
			// directly.
			AsyncProvider.RunInUIThread(()
				=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)));
		}

		void LevelsAlignment_ValueChanged(object newValue)
		{
			// newValue must be a HorizontalAlignment, or the cast throws.
			this.ArchitectureItemsAlignment = (HorizontalAlignment)newValue;
		}

		void AssetsItemsSize_ValueChanged(object newValue)
		{
			this.TopologyItemsSize = (ItemsSize)newValue;
		}
	}
}
