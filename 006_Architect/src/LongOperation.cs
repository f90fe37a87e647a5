using System;
using System.ComponentModel;

namespace Architect
{
    /// <summary>
    /// Holds the event progress used by several instances.
    /// </summary>
    public class LongOperation : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// The field is initialized eagerly, so Instance normally returns this object.
        /// </summary>
        private static LongOperation instance = new LongOperation();
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LongOperation" /> class.
        /// </summary>
        private LongOperation()
        {
        }
        #endregion Constructors

        #region Events
        /// <summary>
        /// PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Completed.
        /// </summary>
        public event EventHandler Completed;
        #endregion Events

        #region Properties
        public static LongOperation Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LongOperation();
                }

                return instance;
            }
        }

        public bool IsRunning
        {
            get
            {
                return this.isRunning;
            }

            set
            {
                if (value != this.isRunning)
                {
                    this.isRunning = value;
                    this.OnPropertyChanged("IsRunning");
                }
            }
        }

        public string OperationRunning
        {
            get
            {
                return this.operationRunning;
            }

            set
            {
                if (!value.Equals(this.operationRunning, StringComparison.CurrentCulture))
                {
                    this.operationRunning = value;
                    this.OnPropertyChanged("OperationRunning");
                }
            }
        }

        public int EventsProgress
        {
            get
            {
                return this.eventsProgress;
            }

            set
            {
                // Negative values are ignored; any accepted change also sets HasValue.
                if (value >= default(int) && value != this.eventsProgress)
                {
                    this.HasValue = true;
                    this.eventsProgress = value;
                    this.OnPropertyChanged("EventsProgress");
                }
            }
        }

        public bool HasValue
        {
            get
            {
                return this.hasValue;
            }

            set
            {
                if (value != this.hasValue)
                {
                    this.hasValue = value;
                    this.OnPropertyChanged("HasValue");
                }
            }
        }
        #endregion Properties

        #region Fields
        private bool isRunning;

        private string operationRunning;

        private int eventsProgress;

        private bool hasValue;

        /// <summary>
        /// Represents a fixed progress value.
        /// </summary>
        public const int FixedProgress = 50;
        #endregion Fields

        #region Methods
        /// <summary>
        /// Updates the progress in real time on the main window.
        /// </summary>
        /// <param name="isRunning">Whether this instance is running.</param>
        /// <param name="operation">The operation that is being executed.</param>
        /// <param name="progress">The current progress.</param>
        public void Update(bool isRunning, Guid operationId, string operation = "", int progress = default)
        {
            // Registers or releases operationId with LongOperationWaiter before the properties
            // change, so waiting callers see it first.
            LongOperationWaiter.SetCurrentOperation(isRunning, operationId);

            this.IsRunning = isRunning;
            this.OperationRunning = operation;
            this.EventsProgress = progress;

            if (!isRunning)
            {
                // The backing field is reset directly, so no EventsProgress change is raised for
                // it. Example: progress 50, then finishing, leaves the field at 0 silently; a
                // later progress of 50 still notifies because it differs from 0.
                this.eventsProgress = 0;
                this.HasValue = false;
                this.OnCompleted();
            }
        }

        /// <summary>
        /// Handles a change in the value of a property.
        /// </summary>
        /// <param name="name">The name of the property that changed.</param>
        protected void OnPropertyChanged(string name)
        {
            // Marshalled to the UI thread because Update is also called from background tasks;
            // with no Application the notification is dropped.
            AsyncProvider.RunInUIThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)));
        }

        private void OnCompleted()
        {
            // Raised on the calling thread, which may be a background task.
            Completed?.Invoke(this, EventArgs.Empty);
        }
        #endregion Methods
    }
}
