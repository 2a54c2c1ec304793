using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using NationalInstruments.SourceModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NationalInstruments.FunctionalSafetyPlugin.Moc.View
{
    /// <summary>
    /// A value converter for translating an IEnumerable of wire joints into one large PathGeometry
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class JointsToCurvedPathDataConverter : IValueConverter
    {
        /// <summary>
        /// Converts a series of joints into a path to be used by the data
        /// </summary>
        /// <param name="value">The collection of joints to be converted</param>
        /// <param name="targetType">Not Used</param>
        /// <param name="parameter">When set to the string "True" or "true", places the path relative to the top-left of the joints</param>
        /// <param name="culture">Not Used</param>
        /// <returns>A PathGeometry object representing the conversion</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var relativeToTopLeft = false;
            // Any parameter that is not a string, or any other text, leaves relativeToTopLeft false
            // and the offset at zero.
            string param = parameter as string;
            if (!string.IsNullOrEmpty(param))
            {
                if (param == "True" || param == "true")
                {
                    relativeToTopLeft = true;
                }
            }
            var topLeft = new Point(0, 0);
            var joints = value as IEnumerable<WireJoint>;
            // Finds the smallest X and Y across all joints. For joints at (40,10) and (25,30) the
            // offset is (25,10).
            if (relativeToTopLeft && joints != null)
            {
                var minLeft = double.PositiveInfinity;
                var minTop = double.PositiveInfinity;
                foreach (var j in joints)
                {
                    minLeft = Math.Min(minLeft, j.Point.X);
                    minTop = Math.Min(minTop, j.Point.Y);
                }
                // With an empty joint list both minima stay infinite and the offset remains (0,0).
                if (minLeft != double.PositiveInfinity)
                {
                    topLeft.X = minLeft;
                }

                if (minTop != double.PositiveInfinity)
                {
                    topLeft.Y = minTop;
                }
            }
            // This check runs after the offset loop, which already skips a null value.
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }
            var figures = new PathFigureCollection();
            // A value that is not an IEnumerable of WireJoint leaves joints null, so this
            // dereference then throws.
            var firstJoint = joints.FirstOrDefault();
            if (firstJoint is null)
            {
                return DependencyProperty.UnsetValue;
            }
            // Walking from the first joint orders the joints along the wire, and IsStartPoint
            // depends on that order.
            var sortedJoints = firstJoint.Wire.WalkJoints(firstJoint);
            var startPoint = new Point();
            var jointCount = sortedJoints.Count();
            var startPointFound = false;
            foreach (var i in sortedJoints)
            {

                if (IsStartPoint(i, jointCount))
                {
                    startPoint.X = i.Current.X - topLeft.X;
                    startPoint.Y = i.Current.Y - topLeft.Y;
                    startPointFound = true;

                    break;
                }
            }
            // Returns null rather than UnsetValue when no joint qualifies as the start.
            if (!startPointFound)
            {
                return null;
            }

            // A lone joint draws no curve, so an empty geometry is returned.
            if (jointCount >= 2)
            {
                foreach (var j in sortedJoints)
                {
                    if (!IsStartPoint(j, jointCount))//For checking the split joint isnt an extra join
                    {
                        // The larger of the horizontal and vertical gaps sets how far the control
                        // point sits above the end. For a start at (0,0) and a joint at (30,50),
                        // the distance is 50.
                        double distance = Math.Max(Math.Abs(startPoint.X + topLeft.X - j.Current.X), Math.Abs(startPoint.Y + topLeft.Y - j.Current.Y));
                        // The curve leaves the start point and comes down into the joint from
                        // above.
                        var bezierSegment = new BezierSegment
                        {
                            Point1 = startPoint,
                            Point2 = new Point(j.Current.X - topLeft.X, j.Current.Y - topLeft.Y - distance),
                            Point3 = new Point(j.Current.X - topLeft.X, j.Current.Y - topLeft.Y),
                        };

                        // Each non-start joint becomes its own figure that shares the start point,
                        // which fans the branches out from one spot.
                        figures.Add(new PathFigure
                        {
                            StartPoint = startPoint,
                            Segments = new PathSegmentCollection
                            {
                                bezierSegment
                            }
                        });
                        // This extra figure has no segments, so it draws nothing.
                        figures.Add(new PathFigure
                        {
                            StartPoint = startPoint,
                        });
                    }

                }
            }
            return new PathGeometry
            {
                Figures = figures,
            };
        }

        /// <summary>
        /// With one or two joints the walk start is the origin. With more, any joint with two or
        /// more neighbours counts, so the first branch joint in walk order is taken.
        /// </summary>
        private bool IsStartPoint(AdjacentOrderedPair<WireJoint> pair, int jointCount)
        {
            if ((jointCount == 1 && pair.IsStart) || (jointCount == 2 && pair.IsStart) || (jointCount > 2 && pair.Current.AdjacentJoints.Count() >= 2))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Converting back is not supported
        /// </summary>
        /// <param name="value">the data that will be converted back</param>
        /// <param name="targetType">the data type of the targetType</param>
        /// <param name="parameter">Not Used</param>
        /// <param name="culture">Not Used</param>
        /// <returns>Never returns</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way, so binding it TwoWay throws.
            throw new NotImplementedException();
        }
    }
}
