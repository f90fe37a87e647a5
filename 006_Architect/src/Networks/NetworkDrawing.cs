using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Architect.Enums;

namespace Architect.Networks
{
    /// <summary>
    /// Builds the WPF shapes for each network and binds their coordinates to LinkingPoint X and Y,
    /// so the shapes follow the points without being redrawn.
    /// </summary>
    public static class NetworkDrawing
    {
        // constant values for drawing of networks priority
        public const int HighestPriority = 0; 
        public const int HighPriority = 1;
        public const int MediumPriority = 2;
        public const int LowPriority = 3;
        public const int LowestPriority = 4;

        public const string BusOffsetsElementsName = "BusOffsets";

        /// <summary>
        /// Every NetworkType that gets drawn needs an entry here, because the indexer throws
        /// KeyNotFoundException for a missing key.
        /// </summary>
        private static readonly Dictionary<NetworkType, Brush> NetworkColors = new Dictionary<NetworkType, Brush>
        {
            { NetworkType.PhysicalEthernet, Brushes.Black },
            { NetworkType.PhysicalProfibus, Brushes.Black },
            { NetworkType.PhysicalRedundancyModuleLink, Brushes.Black },
            { NetworkType.PhysicalRedundancyControlPanel, Brushes.Black },
            { NetworkType.LogicalModbus, Brushes.DodgerBlue },
            { NetworkType.LogicalProfibus, Brushes.Purple },
            { NetworkType.LogicalRedundancyModuleLink, Brushes.Orange },
            { NetworkType.LogicalRedundancyControlPanel, Brushes.Green },
            { NetworkType.EthernetConnector, Brushes.Blue },
        };

        /// <summary>
        /// This returns the same dictionary instance, so any change a caller makes also changes the
        /// drawing colours.
        /// </summary>
        public static Dictionary<NetworkType, Brush> NetworkBrushes => NetworkColors;

        // distance from the network trail to the outermost connector on both left and right
        public static double DefaultStartOffset => -15;
        public static double DefaultEndOffset => 15;

        public static double DefaultStep { get; set; }
        public static double FirstStepFromBottom => 15;
        public static double FirstStepFromCenter => 60;
        public static double FirstStepFromRedundancyPanel => 22;
        public static double PointToPointNetworksStep => 10;

        /// <summary>
        /// Each read creates a new Line, so callers can change its Stroke freely. A single shared
        /// instance would fail on the second Children.Add, because a UIElement can have only one
        /// parent.
        /// </summary>
        public static Line DefaultLine => new Line
        {
            Stroke = Brushes.Black,
            StrokeStartLineCap = PenLineCap.Round,
            StrokeEndLineCap = PenLineCap.Round,
            StrokeThickness = 2,
        };

        public static Line DefaultBusLine => new Line
        {
            Stroke = Brushes.Black,
            StrokeStartLineCap = PenLineCap.Round,
            StrokeEndLineCap = PenLineCap.Round,
            StrokeThickness = 3,
        };

        public static Ellipse DefaultConnectionNode => new Ellipse
        {
            Height = 8,
            Width = 8,
            Stroke = Brushes.Black,
            StrokeThickness = 3,
        };

        /// <summary>
        /// For each network this adds one vertical line per connector, one bus segment between each
        /// pair of X-neighbours and, for LowPriority or lower, nodes and two bus ends.
        /// </summary>
        public static void Draw(Panel networkSpace, IList<NetworkInfo> networks)
        {
            foreach (NetworkInfo networkInfo in networks)
            {
                // Sorting by X makes each bus segment join adjacent connectors. Four points give
                // three segments that do not overlap.
                LinkingPoint[] points = networkInfo.PointsInNetwork.OrderBy(point => point.X).ToArray();

                for (int indexOfPoint = 0; indexOfPoint < points.Length; indexOfPoint++)
                {
                    networkSpace.Children.Add(CreateLine(points[indexOfPoint], networkInfo.NetworkTrail, networkInfo.NetworkType));
                    
                    // Only LowPriority (3) and LowestPriority (4) get connection nodes and bus
                    // ends.
                    if (networkInfo.DrawingPriority >= LowPriority)
                        networkSpace.Children.Add(CreateConnectionNode(points[indexOfPoint], networkInfo.NetworkTrail, networkInfo.NetworkType));

                    if (indexOfPoint > 0)
                        // if there are more then one linking point in the network, elements need to be added between the points
                        networkSpace.Children.Add(CreateBusLine(points[indexOfPoint - 1], points[indexOfPoint], networkInfo.NetworkTrail, networkInfo.NetworkType));
                }

                // The bus ends bind to whichever points are outermost now. If connectors are later
                // reordered along X, the ends stay on the old points until RedrawAllBusOffsets
                // runs. An empty network still gets two ends, bound to a new (0, 0) point.
                if (networkInfo.DrawingPriority >= LowPriority)
                {
                    networkSpace.Children.Add(CreateBusOffsetLine(networkInfo.NetworkStart, networkInfo.NetworkTrail, networkInfo.NetworkType, DefaultStartOffset));
                    networkSpace.Children.Add(CreateBusOffsetLine(networkInfo.NetworkEnd, networkInfo.NetworkTrail, networkInfo.NetworkType, DefaultEndOffset));
                }
            }

            // Forces a synchronous layout pass so the new children are measured and arranged
            // before this returns.
            networkSpace.UpdateLayout();
        }

        /// <summary>
        /// Every list drawn on this panel must be passed in, because all bus ends are removed here
        /// by name and only the networks passed are given new ones.
        /// </summary>
        public static void RedrawAllBusOffsets(Panel networkSpace, params IList<NetworkInfo>[] allListsOfNetworks)
        {
            // deleting elements
            List<UIElement> busOffsetsElements = new List<UIElement>();

            // Matches are collected first and removed afterwards, because removing children during
            // this enumeration would throw.
            foreach (Shape element in networkSpace.Children)
            {
                if (element != null && element.Name == BusOffsetsElementsName)
                    busOffsetsElements.Add(element);
            }
            foreach (UIElement busOffsetsElement in busOffsetsElements)
                networkSpace.Children.Remove(busOffsetsElement);

            // rebinding elements
            foreach (IList<NetworkInfo> list in allListsOfNetworks)
                UpdateBusOffsets(networkSpace, list);

            networkSpace.UpdateLayout();
        }

        private static void UpdateBusOffsets(Panel networkSpace, IList<NetworkInfo> networks)
        {
            // rebinding bus ends
            foreach (NetworkInfo networkInfo in networks)
            {
                if (networkInfo.DrawingPriority >= LowPriority)
                {
                    networkSpace.Children.Add(CreateBusOffsetLine(networkInfo.NetworkStart, networkInfo.NetworkTrail, networkInfo.NetworkType, DefaultStartOffset));
                    networkSpace.Children.Add(CreateBusOffsetLine(networkInfo.NetworkEnd, networkInfo.NetworkTrail, networkInfo.NetworkType, DefaultEndOffset));
                }
            }
        }

        private static Binding CreateBinding(string propertyName, LinkingPoint bindingSource) => new Binding(propertyName) { Source = bindingSource };

        private static Binding CreateBinding(string propertyName, LinkingPoint bindingSource, IValueConverter converter, object converterParameter) => new Binding(propertyName) { Source = bindingSource, Converter = converter, ConverterParameter = converterParameter };

        private static Line CreateLine(LinkingPoint connectorReferencePoint, LinkingPoint trailReferencePoint, NetworkType networkType)
        {
            Line line = DefaultLine;
            line.Stroke = NetworkColors[networkType];

            // With equal Y the connector is the top and the trail is the bottom, so the two Y
            // bindings never share a source.
            LinkingPoint topPoint = (connectorReferencePoint.Y <= trailReferencePoint.Y) ?
                connectorReferencePoint : trailReferencePoint;

            LinkingPoint bottomPoint = (connectorReferencePoint.Y > trailReferencePoint.Y) ?
                connectorReferencePoint : trailReferencePoint;

            // binding width connectorReferencePoint so bindings get updatd when connector is moved
            line.SetBinding(Line.X1Property, CreateBinding("X", connectorReferencePoint));
            line.SetBinding(Line.Y1Property, CreateBinding("Y", topPoint));
            line.SetBinding(Line.X2Property, CreateBinding("X", connectorReferencePoint));
            line.SetBinding(Line.Y2Property, CreateBinding("Y", bottomPoint));

            return line;
        }

        private static Line CreateBusLine(LinkingPoint startReferencePoint, LinkingPoint endReferencePoint, LinkingPoint trailReferencePoint, NetworkType networkType)
        {
            Line busLine = DefaultBusLine;
            busLine.Stroke = NetworkColors[networkType];
            busLine.SetBinding(Line.X1Property, CreateBinding("X", startReferencePoint));
            busLine.SetBinding(Line.Y1Property, CreateBinding("Y", trailReferencePoint));
            busLine.SetBinding(Line.X2Property, CreateBinding("X", endReferencePoint));
            busLine.SetBinding(Line.Y2Property, CreateBinding("Y", trailReferencePoint));

            return busLine;
        }

        /// <summary>
        /// Runs along the trail from the outermost connector, with the X end passed through
        /// PointToOffset. Start ends use -15 and end ends use +15. The Name lets
        /// RedrawAllBusOffsets find these lines.
        /// </summary>
        private static Line CreateBusOffsetLine(LinkingPoint startOrEndReferencePoint, LinkingPoint trailReferencePoint, NetworkType networkType, double offset)
        {
            Line busOffsetLine = DefaultBusLine;
            busOffsetLine.Name = BusOffsetsElementsName;
            busOffsetLine.Stroke = NetworkColors[networkType];

            busOffsetLine.SetBinding(Line.X1Property, CreateBinding("X", startOrEndReferencePoint));
            busOffsetLine.SetBinding(Line.Y1Property, CreateBinding("Y", trailReferencePoint));
            busOffsetLine.SetBinding(Line.X2Property, CreateBinding("X", startOrEndReferencePoint, new PointToOffset(), offset));
            busOffsetLine.SetBinding(Line.Y2Property, CreateBinding("Y", trailReferencePoint));

            return busOffsetLine;
        }

        private static Ellipse CreateConnectionNode(LinkingPoint connectorReferencePoint, LinkingPoint trailReferencePoint, NetworkType networkType)
        {
            Ellipse node = DefaultConnectionNode;
            node.Stroke = NetworkColors[networkType];

            // moving the center of an elipse on top of the connectorReferencePoint
            TranslateTransform transform = new TranslateTransform();
            // For the 8 × 8 node the parameter is -4 on both axes. X follows the connector and Y
            // follows the trail, so the node sits where the connector line meets the bus.
            BindingOperations.SetBinding(transform, TranslateTransform.XProperty, CreateBinding("X", connectorReferencePoint, new PointToOffset(), -node.Width / 2));
            BindingOperations.SetBinding(transform, TranslateTransform.YProperty, CreateBinding("Y", trailReferencePoint, new PointToOffset(), -node.Height / 2));

            node.SetBinding(UIElement.RenderTransformProperty, new Binding { Source = transform });

            return node;
        }
    }
}
