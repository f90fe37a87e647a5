using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Architect.Enums;

namespace Architect.Networks
{
    public class NetworkInfo : INotifyPropertyChanged
    {
        private IList<LinkingPoint> pointsInNetwork;
        private readonly LinkingPoint networkTrail;
        private readonly NetworkType networkType;
        private readonly int drawingPriority;  // Used for calculations of network drawing. 0 - highest priority, 1 high priority, 2 medium, 3 low, 4 lowest priority

        public NetworkInfo(double trailPosition, NetworkType networkType, int drawingPriority)
        {
            pointsInNetwork = new List<LinkingPoint>();
            // The drawing reads only this point's Y. X stays 0.
            networkTrail = new LinkingPoint(0, trailPosition);
            this.networkType = networkType;
            this.drawingPriority = drawingPriority;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public IList<LinkingPoint> PointsInNetwork => pointsInNetwork;
        public NetworkType NetworkType => networkType;
        public LinkingPoint NetworkTrail => networkTrail;
        /// <summary>
        /// Sorted again on each read, so the result tracks the current X values. With equal X the
        /// stable sort returns the earliest added point here and the latest added one in
        /// NetworkEnd. An empty network gets a new unbound (0, 0) point on every read.
        /// </summary>
        public LinkingPoint NetworkStart
        {
            get
            {
                if (PointsInNetwork.Any())
                    return PointsInNetwork.OrderBy(point => point.X).First();
                else

                    return new LinkingPoint(0, 0);
            }
        }
        public LinkingPoint NetworkEnd
        {
            get
            {
                if (PointsInNetwork.Any())
                    return PointsInNetwork.OrderBy(point => point.X).Last();
                else

                    return new LinkingPoint(0, 0);
            }
        }

        public int DrawingPriority => drawingPriority;

        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
