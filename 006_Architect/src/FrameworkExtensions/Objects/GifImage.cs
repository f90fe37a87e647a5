/*
 * Plays an animated GIF in a WPF Image by decoding its frames and animating the integer FrameIndex
 * property from the first to the last frame, repeating forever. Every change of FrameIndex,
 * whether from the animation or from a direct set, swaps Source to that decoded frame. Setting
 * GifSource stops any running animation, decodes the new file, shows a starting frame and starts a
 * new animation. Duration and StartRatio are read only at that moment, so they must be set before
 * GifSource to take effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Architect.FrameworkExtensions.Objects
{
    /// <summary>
    /// Represents a gif image object.
    /// </summary>
    public class GifImage : Image
    {
        /// <summary>
        /// Null until the first GifSource change; frame changes are ignored while it is null.
        /// </summary>
        private GifBitmapDecoder decoder;
        private Int32Animation animation;

        /// <summary>
        /// The change callback runs on every animation tick and turns the new index into a
        /// displayed frame.
        /// </summary>
        public static readonly DependencyProperty FrameIndexProperty = DependencyProperty.Register("FrameIndex", typeof(int), typeof(GifImage), new UIPropertyMetadata(0, ChangingFrameIndex));
        public static readonly DependencyProperty GifSourceProperty = DependencyProperty.Register("GifSource", typeof(string), typeof(GifImage), new UIPropertyMetadata(string.Empty, GifSourceChanged));

        /// <summary>
        /// Gets or sets the duration of one animation cycle, in seconds.
        /// </summary>
        public double Duration { get; set; } = 1.0;

        /// <summary>
        /// Real number between 0 and 1, represents the start moment.
        /// </summary>
        public double StartRatio { get; set; }

        /// <summary>
        /// Gets or sets the index of the displayed frame.
        /// </summary>
        public int FrameIndex
        {
            get
            {
                return (int)GetValue(FrameIndexProperty);
            }
            set
            {
                SetValue(FrameIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the gif source.
        /// </summary>
        public string GifSource
        {
            get
            {
                return (string)GetValue(GifSourceProperty);
            }
            set
            {
                SetValue(GifSourceProperty, value);
            }
        }

        private static void ChangingFrameIndex(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArguments)
        {
            var gifImage = dependencyObject as GifImage;
            gifImage.ChangeFrameIndex((int)eventArguments.NewValue);
        }

        private static void GifSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArguments)
        {
            var gifImage = dependencyObject as GifImage;
            gifImage.GifSourceChanged((string)eventArguments.NewValue);
        }

        private void ChangeFrameIndex(int index)
        {
            if (decoder != null)
            {
                // The index must lie within the decoded frames; the animation keeps it between 0
                // and the last index.
                var image = decoder.Frames[index];
                Source = image;
            }
        }

        private void GifSourceChanged(string newSource)
        {
            if (animation != null)
            {
                // Passing null removes the running animation, so ticks computed for the old frame
                // range do not index the new decoder.
                BeginAnimation(FrameIndexProperty, null);
            }

            // The string is passed to the Uri constructor, which accepts only an absolute URI.
            decoder = new GifBitmapDecoder(new Uri(newSource), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            var lastIndex = decoder.Frames.Count - 1;
            // The starting frame is the truncated fraction of the last index. For example,
            // StartRatio 0.5 with 11 frames gives lastIndex 10 and starting frame 5.
            var initialFrameIndex = (int)(StartRatio * lastIndex);

            animation = CreateAnimation(lastIndex);
            var firstImage = decoder.Frames[initialFrameIndex];

            Source = firstImage;
            BeginAnimation(FrameIndexProperty, animation);
        }

        private Int32Animation CreateAnimation(int lastIndex)
        {
            return new Int32Animation
            {
                RepeatBehavior = RepeatBehavior.Forever,
                BeginTime = CreateBeginTime(),
                From = 0,
                To = lastIndex,
                Duration = CreateDuration()
            };
        }

        private Duration CreateDuration()
        {
            // Splits fractional seconds into whole seconds and milliseconds. For example, Duration
            // 2.75 gives 2 seconds and 750 milliseconds.
            var seconds = (int)Duration;
            var milliseconds = (int)ToMilliseconds(Duration - seconds);

            return new Duration(new TimeSpan(0, 0, 0, seconds, milliseconds));
        }

        private TimeSpan CreateBeginTime()
        {
            // For example, StartRatio 0.5 with Duration 2 gives beginSeconds 1.0, so 1 second and
            // (int)(0.5 × 1000 × 1.0) = 500 milliseconds, a begin time of 1.5 seconds.
            var beginSeconds = StartRatio * Duration;

            var seconds = (int)beginSeconds;
            var milliseconds = (int)(StartRatio * ToMilliseconds(Duration - beginSeconds));

            return new TimeSpan(0, 0, 0, seconds, milliseconds);
        }

        private double ToMilliseconds(double seconds) => seconds * 1000;
    }
}
