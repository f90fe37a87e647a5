using System.ComponentModel;
using Architect.Enums;

namespace Architect.Networks
{
    /// <summary>
    /// A point of the network drawing on the levels grid: where a connector of a device sits, or
    /// the height of a network's trail. Not serialized: the connectors set X and Y again when they
    /// are laid out. X and Y notify, so the lines bound to them follow the connector.
    /// </summary>
    public class LinkingPoint : INotifyPropertyChanged
    {
        private double x;
        private double y;

        public LinkingPoint()
        {
        }

        public LinkingPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double X
        {
            get
            {
                return x;
            }

            set
            {
                SetCoordinate(ref x, value, nameof(X));
            }
        }

        public double Y
        {
            get
            {
                return y;
            }

            set
            {
                SetCoordinate(ref y, value, nameof(Y));
            }
        }

        /// <summary>
        /// The level of the device that owns the connector.
        /// </summary>
        public LevelType Level { get; set; }

        /// <summary>
        /// Where the connector sits on its device, which decides on which side of it the network
        /// trail runs.
        /// </summary>
        public LinkingPointAlignment Alignment { get; set; }

        /// <summary>
        /// Connectors set their position on every layout pass; only a move is notified.
        /// </summary>
        private void SetCoordinate(ref double coordinate, double value, string name)
        {
            if (!coordinate.Equals(value))
            {
                coordinate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
