/*
 * Animates a GridLength, such as a grid row or column size, from From to To by straight linear
 * interpolation on the clock's progress. The static constructor registers From and To as
 * dependency properties, and GetCurrentValue reads them on every tick. The default origin and
 * destination values are ignored, and the result is always a Star-unit length.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace SyriNex
{
    class GridLengthAnimation : AnimationTimeline
    {
        static GridLengthAnimation()
        {
            FromProperty = DependencyProperty.Register("From", typeof(GridLength),
                typeof(GridLengthAnimation));
            ToProperty = DependencyProperty.Register("To", typeof(GridLength),
                typeof(GridLengthAnimation));
        }

        public override Type TargetPropertyType
        {
            get
            {
                return typeof(GridLength);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public static readonly DependencyProperty FromProperty;

        public GridLength From
        {
            get
            {
                return (GridLength)GetValue(FromProperty);
            }
            set
            {
                SetValue(FromProperty, value);
            }
        }

        public static readonly DependencyProperty ToProperty;

        public GridLength To
        {
            get
            {
                return (GridLength)GetValue(ToProperty);
            }
            set
            {
                SetValue(ToProperty, value);
            }
        }
        public override object GetCurrentValue(object defaultOriginValue,
            object defaultDestinationValue, AnimationClock animationClock)
        {
            double fromVal = ((GridLength)GetValue(FromProperty)).Value;
            double toVal = ((GridLength)GetValue(ToProperty)).Value;

            // Both branches produce the same linear interpolation. Only Value is used, so the
            // units of From and To are ignored. For example, going from 4 to 2 at progress 0.25
            // gives (1-0.25)*2+2 = 3.5, and going from 2 to 4 at progress 0.25 gives 0.25*2+2 =
            // 2.5.
            if (fromVal > toVal)
                return new GridLength((1 - animationClock.CurrentProgress.Value) *
                    (fromVal - toVal) + toVal, GridUnitType.Star);
            else
                return new GridLength(animationClock.CurrentProgress.Value *
                    (toVal - fromVal) + fromVal, GridUnitType.Star);
        }
    }
}
