/*
 * Stand-in for Xamarin.Mac: CoreAnimation's CAKeyFrameAnimation as an inert holder of a path
 * and a duration (a window animation only prints "animate: <class>", see NSWindow).
 */
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
    /// <summary>Key-frame animation along a path.</summary>
    public class CAKeyFrameAnimation : NSObject
    {
        /// <summary>The path to follow and the length in seconds.</summary>
        public CGPath Path; public double Duration;
    }
}
