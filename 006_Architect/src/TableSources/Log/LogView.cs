/*
 * Holds one shared log Tab, created and initialized on first access to Instance, and refreshes its
 * rows every 500 ms on a System.Timers timer.
 */
using System;
using System.Timers;

namespace Architect.TableSources.Log
{
	public class LogView : IDisposable
	{
		private const int RowUpdatePeriod = 500;

		private static LogView instance;
		private Timer timer;
		private Tab tab;

		public static LogView Instance {
			get {
				if (instance == null) {
					instance = new LogView();
					instance.Tab.Initialize();
				}

				return instance;
			}
		}

		public Tab Tab {
			get {
				if (tab == null) {
					tab = new Tab {
						CanUserAddRows = false,
						CanUserDeleteRows = false
					};
				}

				return tab;
			}
		}

		public void StopUpdate()
		{
			timer?.Stop();
			timer?.Dispose();
		}

		public void StartUpdate()
		{
			timer = new Timer(RowUpdatePeriod);
			timer.Elapsed += OnTimerElapsed;
			timer.Start();
		}

		/// <summary>
		/// Stops the timer before resetting so that no new tick starts while the tab resets.
		/// </summary>
		public void ResetView()
		{
			StopUpdate();
			Tab.Reset();
			StartUpdate();
		}

		protected virtual void Dispose(bool dispose)
		{
			if (dispose) {
				timer?.Dispose();
			}
		}

		/// <summary>
		/// Each tick stops and disposes the timer before ProcessRows and creates a new one
		/// afterwards, so a slow pass cannot overlap the next tick.
		/// </summary>
		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			StopUpdate();
			Tab.ProcessRows();
			StartUpdate();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
