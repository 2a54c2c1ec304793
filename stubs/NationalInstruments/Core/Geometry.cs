// Stand-in for the host framework (NationalInstruments.Core): geometry value types.
using System;

namespace NationalInstruments.Core
{
    public struct SMPoint : IEquatable<SMPoint>
    {
        public SMPoint(double x, double y)
        {
            X = (float)x;
            Y = (float)y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public SMPoint OffsetBy(double dx, double dy) => new SMPoint(X + dx, Y + dy);

        public bool Equals(SMPoint other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is SMPoint p && Equals(p);

        public override int GetHashCode() => HashCode.Combine(X, Y);

        public static bool operator ==(SMPoint a, SMPoint b) => a.Equals(b);

        public static bool operator !=(SMPoint a, SMPoint b) => !a.Equals(b);
#if WINDOWS

        public static explicit operator System.Windows.Point(SMPoint point) => new System.Windows.Point(point.X, point.Y);
#endif

        public override string ToString() => FormattableString.Invariant($"{X},{Y}");
    }

    public struct SMSize : IEquatable<SMSize>
    {
        public SMSize(double width, double height)
        {
            Width = (float)width;
            Height = (float)height;
        }

        public float Width { get; set; }

        public float Height { get; set; }

        public bool Equals(SMSize other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is SMSize s && Equals(s);

        public override int GetHashCode() => HashCode.Combine(Width, Height);
    }

    public struct SMRect : IEquatable<SMRect>
    {
        public SMRect(double left, double top, double width, double height)
        {
            Left = (float)left;
            Top = (float)top;
            Width = (float)width;
            Height = (float)height;
        }

        public SMRect(SMPoint location, SMSize size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Right => Left + Width;

        public float Bottom => Top + Height;

        public SMPoint Location => new SMPoint(Left, Top);

        public SMSize Size() => new SMSize(Width, Height);

        public bool Equals(SMRect other) => Left == other.Left && Top == other.Top && Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is SMRect r && Equals(r);

        public override int GetHashCode() => HashCode.Combine(Left, Top, Width, Height);

        public static bool operator ==(SMRect a, SMRect b) => a.Equals(b);

        public static bool operator !=(SMRect a, SMRect b) => !a.Equals(b);
    }

    public struct SMThickness
    {
        public SMThickness(double uniform)
        {
            Left = Top = Right = Bottom = (float)uniform;
        }

        public SMThickness(double left, double top, double right, double bottom)
        {
            Left = (float)left;
            Top = (float)top;
            Right = (float)right;
            Bottom = (float)bottom;
        }

        public float Left { get; }

        public float Top { get; }

        public float Right { get; }

        public float Bottom { get; }
    }

    public enum SpatialOrientation
    {
        None,
        Horizontal,
        Vertical
    }
}
