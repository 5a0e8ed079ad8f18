/*
 * Stand-in for Xamarin.Mac: CoreGraphics geometry (CGPoint, CGSize, CGRect) and an inert CGPath,
 * enough for the window frames and the shake path SydaDor builds. Nothing is drawn.
 */
using System;

namespace CoreGraphics
{
    /// <summary>A point.</summary>
    public struct CGPoint
    {
        /// <summary>Coordinates.</summary>
        public nfloat X, Y;
        /// <summary>Point at x, y.</summary>
        public CGPoint(nfloat x, nfloat y) { X = x; Y = y; }
    }

    /// <summary>A size.</summary>
    public struct CGSize
    {
        /// <summary>Extent.</summary>
        public nfloat Width, Height;
        /// <summary>Size of width x height.</summary>
        public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
    }

    /// <summary>A rectangle.</summary>
    public struct CGRect
    {
        /// <summary>Origin and extent.</summary>
        public nfloat X, Y, Width, Height;
        /// <summary>Rectangle at x, y with the given size.</summary>
        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) { X = x; Y = y; Width = width; Height = height; }
        /// <summary>The origin.</summary>
        public CGPoint Location { get { return new CGPoint(X, Y); } set { X = value.X; Y = value.Y; } }
        /// <summary>The size.</summary>
        public CGSize Size { get { return new CGSize(Width, Height); } }
        /// <summary>Smallest x.</summary>
        public nfloat GetMinX() { return X; }
        /// <summary>Smallest y.</summary>
        public nfloat GetMinY() { return Y; }
    }

    /// <summary>A path; it only records nothing (no drawing here).</summary>
    public class CGPath : IDisposable
    {
        /// <summary>Starts a subpath.</summary>
        public void MoveToPoint(nfloat x, nfloat y) { }
        /// <summary>Adds a line.</summary>
        public void AddLineToPoint(nfloat x, nfloat y) { }
        /// <summary>Closes the subpath.</summary>
        public void CloseSubpath() { }
        /// <summary>Releases nothing.</summary>
        public void Dispose() { }
    }
}
